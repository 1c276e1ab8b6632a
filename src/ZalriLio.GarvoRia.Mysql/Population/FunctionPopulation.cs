/*
 * Reads MySQL function metadata and turns it into domain Function objects. PopulateFunctions
 * registers a Dapper type map for ShowCreateFunctionRow, runs the provider's functions query and
 * passes the rows to FindFunctions. Rows are grouped per schema and function name. The first row
 * of each group supplies the data type and attributes given to Function.Build, and the remaining
 * rows become parameters. When the provider's CanTrustRoutineDefinition is false, each body is
 * read again through SHOW CREATE FUNCTION.
 */
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Population;

internal static class FunctionPopulation
{
    public static async Task<DatabaseObjectList> PopulateFunctions(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection)
    {
        // Must run before any SHOW CREATE FUNCTION query, so that Dapper maps that query's result
        // columns through RemoveSpacesFromColumnNames.
        SqlMapper.SetTypeMap(
            typeof(ShowCreateFunctionRow),
            new RemoveSpacesFromColumnNames(typeof(ShowCreateFunctionRow)));
        var query = catalogQueryProvider.FunctionsQuery();
        var functions = await connection.QueryAsync<FunctionRow>(query);
        return await FindFunctions(functions, connection, catalogQueryProvider.CanTrustRoutineDefinition);
    }

    private static async Task<DatabaseObjectList> FindFunctions(
        IEnumerable<FunctionRow> allFunctions,
        IDatabaseAdapter connection,
        bool canTrustRoutineDefinition)
    {
        // GroupBy keeps source order, so First relies on the query placing the main row first. For
        // a function with parameters a and b, three rows arrive: one main row, then two parameter
        // rows.
        var functionGroups = allFunctions.GroupBy(
            x => (x.SchemaName, x.FunctionName));
        var functions = new List<ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject>();
        foreach (var function in functionGroups)
        {
            var mainRow = function.First();
            var functionSchemaName = function.Key.SchemaName;
            var functionName = function.Key.FunctionName;

            var functionDefinition = mainRow.Text;
            // A null definition throws, which stops population for every function, not only this
            // one.
            if (functionDefinition is null)
            {
                var functionObjectName = new ObjectName(functionSchemaName, functionName);
                throw new RgcException(ErrorCode.Unhandled,
                    $"Unable to view the definition of function {MysqlNameEscaping.Escaped(functionObjectName)}. "
                    + $"You may need to `grant select on *.*`, "
                    + $"connect as the user that created the function or connect as root.");
            }

            if (!canTrustRoutineDefinition)
            {
                var showCreateFunctionQuery = $"SHOW CREATE FUNCTION {MysqlNameEscaping.Escaped(new ObjectName(functionSchemaName, functionName))}";
                var createFunctionResult = await connection.QueryAsync<ShowCreateFunctionRow>(showCreateFunctionQuery);
                // Single throws unless the statement returns exactly one row.
                var createFunction = createFunctionResult.Single().CreateFunction;
                functionDefinition = InformationSchemaRoutinesWorkarounds.ExtractRoutineBodyFromCreateStatement(createFunction);
            }

            var newFunction = Function.Build(functionSchemaName,
                functionName,
                mainRow.ParameterDataType,
                MakeParameters(function.Skip(1)),
                functionDefinition,
                mainRow.Comment,
                PopulationHelpers.YesNoStringToBool(mainRow.IsDeterministic),
                mainRow.DataAccess,
                mainRow.SecurityType);
            functions.Add(newFunction);
        }

        return new DatabaseObjectList(functions.ToArray());
    }

    private static Function.Parameter[] MakeParameters(IEnumerable<FunctionRow> functionRows)
    {
        return functionRows
            .Select(x => new Function.Parameter(x.ParameterName, x.ParameterDataType))
            .ToArray();
    }

    /// <summary>
    /// Internal rather than private so it can be named in the SetTypeMap call and as the QueryAsync
    /// result type.
    /// </summary>
    internal record ShowCreateFunctionRow(string CreateFunction);

    private sealed record FunctionRow(
        string SchemaName,
        string FunctionName,
        string Text,
        string ParameterName,
        string ParameterDataType,
        string IsDeterministic,
        string Comment,
        string DataAccess,
        string SecurityType);
}

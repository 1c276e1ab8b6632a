/*
 * Reads MySQL stored procedures into domain objects. PopulateProcedures registers a Dapper type
 * map for SHOW CREATE PROCEDURE rows, runs the provider's procedure query and passes the rows to
 * FindProcedures. FindProcedures groups the rows, which come one per parameter, by schema and
 * procedure name. For each group it rejects a null definition, replaces the catalog text with a
 * body taken from SHOW CREATE PROCEDURE when the provider says the definition can't be trusted,
 * and builds a Procedure whose parameters come from MakeParameters. RemoveSpacesFromColumnNames
 * lets Dapper bind a spaced column name to a record's constructor parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using static ZalriLio.GarvoRia.Mysql.Model.Procedure;

namespace ZalriLio.GarvoRia.Mysql.Population;

static class ProcedurePopulation {
    public static async Task<DatabaseObjectList> PopulateProcedures(ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection) {
        // This map has to be in place before FindProcedures runs its SHOW CREATE query, because
        // that result has a spaced column name. The map is registered again on every call.
        SqlMapper.SetTypeMap(typeof(ShowCreateProcedureRow),
            new RemoveSpacesFromColumnNames(typeof(ShowCreateProcedureRow)));
        var procQuery = catalogQueryProvider.ProceduresQuery();
        var rows = await connection.QueryAsync<ProcedureRow>(procQuery);
        return await FindProcedures(rows, connection, catalogQueryProvider.CanTrustRoutineDefinition);
    }

    private record ShowCreateProcedureRow(string CreateProcedure);

    internal sealed record ProcedureRow(string SchemaName, string ProcedureName, string Text,
        string? ParameterName, string? ParameterDataType, string? ParameterMode, string IsDeterministic, string DataAccess, string SecurityType, string Comment
    );

    private static async Task<DatabaseObjectList> FindProcedures(IEnumerable<ProcedureRow> procedureRows,
        IDatabaseAdapter connection, bool canTrustRoutineDefinition) {
        var databaseObjects = new List<DatabaseObject>();

        //The proc query result outputs 1 row per parameter in the proc. Therefore all procs need grouping.
        var procRowGroups = procedureRows
            .GroupBy(
                x => (x.SchemaName, x.ProcedureName));

        foreach (var procRowGroup in procRowGroups) {
            // Procedure-level values such as Text, IsDeterministic and Comment repeat on every row
            // of a group, so any one row supplies them.
            var anySingleProcRow = procRowGroup.First(); //They all have the same proc schema and name
            var procName = procRowGroup.Key.ProcedureName;
            var schemaName = procRowGroup.Key.SchemaName;

            //When the user doesn't have the right privs, we can get null for the routine_definition. Chuck an exception if so.
            if (anySingleProcRow.Text == null) {
                var escapedProcName = new ObjectName(schemaName, procName).Escaped();
                throw new RgcException(ErrorCode.ConnectionToDatabaseFailed, SensitiveString.From(
                        $"Unable to view the definition of procedure {escapedProcName}. " +
                        $"You may need to `grant select on *.*`, " +
                        $"connect as the user that created the procedure or connect as root."
                    )
                );
            }

            {
                var procDefinition = anySingleProcRow.Text;

                // When the catalog text can't be trusted, this costs one extra query per
                // procedure. Single throws unless the statement returns exactly one row.
                if (!canTrustRoutineDefinition) {
                    // Extract the routine body from the SHOW CREATE PROCEDURE statement
                    var showCreateProcedure = await connection.QueryAsync<ShowCreateProcedureRow>($"SHOW CREATE PROCEDURE {new ObjectName(schemaName, procName).Escaped()}");
                    procDefinition =
                        InformationSchemaRoutinesWorkarounds.ExtractRoutineBodyFromCreateStatement(showCreateProcedure.Single()
                            .CreateProcedure);
                }

                databaseObjects.Add(Procedure.Build(
                    schemaName,
                    procName,
                    MakeParameters(procRowGroup),
                    procDefinition,
                    anySingleProcRow.IsDeterministic.YesNoStringToBool(),
                    anySingleProcRow.DataAccess,
                    anySingleProcRow.SecurityType,
                    anySingleProcRow.Comment
                ));
            }
        }

        return new DatabaseObjectList(databaseObjects.ToArray());
    }

    /// <summary>
    /// Only the first row is checked for a null parameter name, so a procedure with no parameters
    /// is expected to arrive as a single row. For example, a procedure with two parameters gives
    /// two rows and yields two Parameters in row order.
    /// </summary>
    private static Parameter[] MakeParameters(IGrouping<(string SchemaName, string ProcedureName), ProcedureRow> procedureRows) {
        // The parameter name is null when the procedure has no parameters
        if (procedureRows.First().ParameterName == null)
            return Array.Empty<Parameter>();

        return procedureRows
            .Select(x =>
                new Parameter(
                    x.ParameterName!,
                    x.ParameterDataType!,
                    x.ParameterMode
                ))
            .ToArray();
    }
}

/// <summary>
/// Binds columns only through constructor parameters. GetMember returns null, so no property or
/// field is ever mapped.
/// </summary>
class RemoveSpacesFromColumnNames : SqlMapper.ITypeMap {
    private readonly Type type;

    public RemoveSpacesFromColumnNames(Type type) {
        this.type = type;
    }

    public ConstructorInfo FindConstructor(string[] names, Type[] types) {
        // The column names and types are ignored. Single throws unless the type has exactly one
        // public constructor.
        return type.GetConstructors().Single();
    }

    public ConstructorInfo? FindExplicitConstructor() {
        return null;
    }

    public SqlMapper.IMemberMap? GetConstructorParameter(ConstructorInfo constructor, string columnName) {
        // For example, the column "Create Procedure" becomes "CreateProcedure" and then matches
        // the record parameter by an exact, case-sensitive comparison.
        var nameWithoutSpaces = columnName.Replace( " ", "");
        // Find the matching parameter
        var parameter = constructor.GetParameters()
            .FirstOrDefault(x => x.Name == nameWithoutSpaces);

        if (parameter != null)
            return new ParameterMap(columnName, parameter);

        // A column with no matching parameter is left unbound.
        return null;
    }

    public SqlMapper.IMemberMap? GetMember(string columnName) {
        return null;
    }

    /// <summary>
    /// Keeps the original spaced column name while pointing Dapper at the matched constructor
    /// parameter. That is why Property and Field are always null.
    /// </summary>
    private class ParameterMap : SqlMapper.IMemberMap {
        public ParameterMap(string columnName, ParameterInfo parameter) {
            ColumnName = columnName;
            MemberType = parameter.ParameterType;
            Parameter = parameter;
        }

        public string ColumnName { get; }
        public Type MemberType { get; }
        public PropertyInfo? Property => null;
        public FieldInfo? Field => null;
        public ParameterInfo Parameter { get; }
    }
}

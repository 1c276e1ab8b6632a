/*
 * Builds the database model for a SQLite connection: each user table's stored CREATE TABLE text is
 * lexed and parsed into its columns, and the engine version is read with sqlite_version(). The
 * tables and version go into a Database whose object references are then fixed up to carry their
 * parent objects. PopulateDefault gives the same model shape without a connection: a fixed version
 * property and no objects.
 */
using System.Data;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.SqLite.Model;
using ZalriLio.GarvoRia.SqLite.Population.Parser;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.SqLite.Population;

public class SqLiteDatabasePopulator : IDatabasePopulator
{
    private record SchemaRow(SqLiteObjectType Type, string? Name, string? TableName, string? SqlDefinition)
    {
        public SchemaRow() : this(SqLiteObjectType.table, null, null, null)
        {
        }
    }

    private enum SqLiteObjectType
    {
        table,
        index,
        view,
        trigger,
    }

    public Task<Database> PopulateDefault()
    {
        return Task.FromResult(new Database(new EngineName("sqlite"),
            new Dictionary<PropertyName, Property> {{"database-version", "3.39".AsProperty()}},
            new DatabaseObjectList([])));
    }

    public async Task<(Database, FurData)> Populate(IDatabaseAdapter adapter, IRgcProgressReporter progressReporter)
    {
        var tables = await PopulateTables(adapter);
        var version = await GetVersion(adapter);

        // Columns are built with one-part names; the fix-up prefixes them with their table.
        return (new Database(new EngineName("sqlite"),
                new Dictionary<PropertyName, Property> {{"database-version", version.AsProperty()}},
                tables).FixUpObjectReferencesToIncludeParentObjects(),
            FurData.None);
    }

    private static async Task<string> GetVersion(IDatabaseAdapter adapter)
    {
        // Takes the first row of the single-column result.
        return (await adapter.QueryAsync<string>("SELECT sqlite_version();")).First();
    }

    private async Task<DatabaseObjectList> PopulateTables(IDatabaseAdapter adapter)
    {
        // Only table rows are read, so indexes, views and triggers never reach the model. SQLite's
        // own tables, such as sqlite_sequence, are left out.
        var sql = @"
SELECT
    type,
    name,
    tbl_name as TableName,
    sql as SqlDefinition
FROM
    sqlite_schema
WHERE
    type = 'table'
    AND name NOT LIKE 'sqlite\_%' ESCAPE '\'
    ";
        // The column aliases match SchemaRow's property names.
        var result = await adapter.QueryAsync<SchemaRow>(sql);
        // One lexer and one parser serve every row, since Lex and Parse reset their state on each
        // call.
        var lexer = new SqLiteLexer();
        var parser = new SqLiteParser();

        var tables = new List<DatabaseObject>();
        foreach (var row in result)
        {
            var tokens = lexer.Lex(row.SqlDefinition!);
            var parsed = parser.Parse(tokens);
            // Only name and type reach the model, since the parser drops constraints; a column
            // declared without a type gets an empty type string.
            var columns = parsed.Columns.Select(c => TableColumn.Build(c.Name, c.TypeName ?? "")).ToArray();
            // The parser returns the table name as a one-part array, so [0] is the name itself.
            tables.Add(Table.Build(parsed.Name[0], columns));
        }

        return new DatabaseObjectList(tables);
    }
}

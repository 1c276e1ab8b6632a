using System.Data;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Population;

internal static class TablePopulation
{
    public static async Task<DatabaseObjectList> PopulateTables(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        DatabaseEngineVersionInfo databaseVersion)
    {
        var tablesSql = catalogQueryProvider.TablesQuery();
        var columnSql = catalogQueryProvider.TableColumnsQuery();
        var pkSql = catalogQueryProvider.TablePrimaryKeysQuery();

        // The three queries are awaited one after another on the same connection.
        var allTables = await connection.QueryAsync<TableRow>(tablesSql);
        var allColumns = await connection.QueryAsync<ColumnRow>(columnSql);
        var allPks = await connection.QueryAsync<PkRow>(pkSql);

        return FindTables(allTables, allColumns, allPks, databaseVersion);
    }

    private sealed record ColumnRow(
        string DbName,
        string TableName,
        string ColumnName,
        string DataType,
        string IsNullable,
        string? DefaultValue,
        string? Comment,
        string Extra);

    private sealed record TableRow(string TableName, string DbName, string? Comment);
    private sealed record PkRow(string TableDbName, string TableName, string ColumnName);

    private static DatabaseObjectList FindTables(IEnumerable<TableRow> allTables, IEnumerable<ColumnRow> allColumns, IEnumerable<PkRow> allPks, DatabaseEngineVersionInfo databaseVersion)
    {
        // MySQL (unlike every other supported database engine) does not support schemas, but
        // mysqldump still places the database name (aka schema) in the output SQL. Other places in the
        // comparison engine will use the database name wherever other database engines use the name of the schema.
        // Therefore, it's necessary to also extract the database name from INFORMATION_SCHEMA entries (which
        // correspond directly with DatabaseObjectNameDetails).
        var columnsByTables = allColumns
            .GroupBy(columnRow => (columnRow.DbName, columnRow.TableName))
            .ToDictionary(group => group.Key, group => group.Select(column =>
            {
                // Only defaultGenerated feeds into the column model; it decides how the raw
                // default is interpreted.
                ParseExtra(column.Extra, out var autoIncrement, out var onUpdateCurrentTimestamp, out var generatedType, out var defaultGenerated);
                return TableColumn.Build(column.ColumnName, column.DataType, column.IsNullable.YesNoStringToBool(),
                    ColumnDefaultPopulationHelpers.UnmangleDefaultValue(column.DefaultValue, column.DataType, generated: defaultGenerated, databaseVersion: databaseVersion), column.Comment);
            }).ToArray());

        // GroupBy keeps source order, so primary key columns appear in the order the query returns
        // them.
        var pksByTables = allPks.GroupBy(x => (x.TableDbName, x.TableName)).ToDictionary(x => x.Key, x => x.Select(r => r.ColumnName).ToArray());

        var allObjects = new List<DatabaseObject>();

        foreach (var t in allTables)
        {
            // A table with no column rows still becomes a Table with an empty column list.
            var columns = columnsByTables.GetValueOrDefault((t.DbName, t.TableName)) ?? [];
            // Tables without primary key rows get a null primary key.
            var pk = pksByTables.TryGetValue((t.DbName, t.TableName), out var pkColumns) ? PrimaryKey.Build(pkColumns) : null;
            allObjects.Add(Table.Build(t.DbName, t.TableName, columns, pk, t.Comment));
        }

        return new DatabaseObjectList(allObjects);
    }

    /// <summary>
    /// Each case removes the tokens it matched from the front and the loop continues on the rest,
    /// so flags may appear in any order.
    /// </summary>
    private static void ParseExtra(string extra, out bool autoIncrement, out bool onUpdateCurrentTimestamp, out GeneratedType generatedType, out bool defaultGenerated)
    {
        autoIncrement = false;
        onUpdateCurrentTimestamp = false;
        generatedType = GeneratedType.NotGenerated;
        defaultGenerated = false;

        // An empty or all-space EXTRA yields no tokens, so every out value keeps its default from
        // above.
        var extraValues = extra.Split(' ', StringSplitOptions.RemoveEmptyEntries).AsSpan();
        while (!extraValues.IsEmpty)
        {
            switch (extraValues)
            {
                case ["DEFAULT_GENERATED", .. var rest]:
                    defaultGenerated = true;
                    extraValues = rest;
                    break;

                case ["auto_increment", .. var rest]:
                    autoIncrement = true;
                    extraValues = rest;
                    break;

                // Split on spaces, this flag arrives as three separate tokens, so it is matched as
                // one three-element pattern. For "DEFAULT_GENERATED on update CURRENT_TIMESTAMP",
                // this case consumes the last three tokens after the first case has set
                // defaultGenerated. MariaDB writes the function in lower case with its parentheses
                // (current_timestamp(), current_timestamp(3)), MySQL may add a precision.
                case ["on", "update", var function, .. var rest] when function.StartsWith("CURRENT_TIMESTAMP", StringComparison.OrdinalIgnoreCase):
                    onUpdateCurrentTimestamp = true;
                    extraValues = rest;
                    break;

                case ["STORED", "GENERATED", .. var rest]:
                    generatedType = GeneratedType.StoredGenerated;
                    extraValues = rest;
                    break;

                case ["VIRTUAL", "GENERATED", .. var rest]:
                    generatedType = GeneratedType.VirtualGenerated;
                    extraValues = rest;
                    break;

                // Any token sequence not matched above, including a flag word in an unexpected
                // position, ends in an assertion failure rather than being skipped.
                case var unrecognized:
                    RgcAssertions.Fail(SensitiveString.From($"Unhandled INFORMATION_SCHEMA.COLUMNS.EXTRA value {extra}"));
                    break;
            }
        }
    }

    private enum GeneratedType
    {
        NotGenerated,
        StoredGenerated,
        VirtualGenerated
    }
}

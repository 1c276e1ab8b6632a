/*
 * Loads tables together with their columns from two catalog queries. Column rows are grouped by
 * schema and table name into column objects, and each table row becomes a table object carrying
 * its group. A table with no column rows gets an empty column list, and column rows that match no
 * table row are dropped.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.Population;

static class TablePopulation
{
    /// <summary>
    /// Two catalog reads run one after the other; the feature flags are accepted but not used here.
    /// </summary>
    public static async Task<DatabaseObjectList> PopulateTables(
        SnowflakeCatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        var tableSql = catalogQueryProvider.TablesQuery();
        var columnSql = catalogQueryProvider.TableColumnsQuery();

        var tableRows = await connection.QueryAsync<TableRow>(tableSql);
        var columnRows = await connection.QueryAsync<ColumnRow>(columnSql);

        return FindTables(tableRows, columnRows);
    }

    private static DatabaseObjectList FindTables(
        IEnumerable<TableRow> allTables,
        IEnumerable<ColumnRow> allColumns)
    {
        // The key is a (schema, table) tuple compared by value and case-sensitively; each group
        // keeps the query's ordinal order.
        var columnListsByTable = allColumns
            .GroupBy(columnRow => (columnRow.table_schema, columnRow.table_name))
            .ToDictionary(
                group => group.Key,
                group => group
                    .Select(column => Model.TableColumn.Build(column.column_name, column.data_type))
                    .ToArray()
            );

        var list = new List<DatabaseObject>();

        foreach (var table in allTables)
        {
            // For example, a table row ("S", "T") with no matching column rows gets an empty array
            // rather than failing the lookup.
            var columns = columnListsByTable.TryGetValue((table.table_schema, table.table_name), out var found) ? found : Array.Empty<DatabaseObject>();
            // The table's single name entry is built from the schema and table name together.
            var created = Model.Table.Build(table.table_schema, table.table_name, columns);

            list.Add(created);
        }

        return new DatabaseObjectList(list);
    }

    /// <summary>
    /// Property names mirror the column names in the catalog queries.
    /// </summary>
    private sealed record TableRow(string table_schema, string table_name);
    private sealed record ColumnRow(string table_schema, string table_name, string column_name, string data_type);
}

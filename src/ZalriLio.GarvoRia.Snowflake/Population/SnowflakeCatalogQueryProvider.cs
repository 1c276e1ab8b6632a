/*
 * Supplies the catalog SQL text for reading schemas, non-view tables and columns from
 * information_schema, with the INFORMATION_SCHEMA schema left out of each result.
 */
namespace ZalriLio.GarvoRia.Snowflake.Population;

public class SnowflakeCatalogQueryProvider
{
    public string SchemaQuery()
    {
        return @"SELECT
   schema_name
FROM
   information_schema.schemata
WHERE
   schema_name != 'INFORMATION_SCHEMA';";
    }

    public string TablesQuery()
    {
        return @"SELECT
   table_schema,
   table_name
FROM
   information_schema.tables
WHERE
   table_schema != 'INFORMATION_SCHEMA'
   AND table_type != 'VIEW';";
    }

    public string TableColumnsQuery()
    {
        // Ordering by schema, table and ordinal_position keeps each table's columns in definition
        // order, and grouping later preserves that order.
        return @"SELECT
   table_schema,
   table_name,
   column_name,
   data_type
FROM
   information_schema.columns
WHERE
   table_schema != 'INFORMATION_SCHEMA'
ORDER BY
   table_schema,
   table_name,
   ordinal_position;";
    }
}

/*
 * Serves MariaDB by inheriting the MySQL 8.0 catalog queries, marking routine and trigger
 * definitions as trustworthy, and supplying its own index query.
 */
namespace ZalriLio.GarvoRia.Mysql.Population;

internal class MariaDbCatalogQueryProvider : MySql80CatalogQueryProvider
{
    public override bool CanTrustRoutineDefinition => true;

    public override bool CanTrustTriggerDefinition => true;

    public override string IndexesQuery()
    {
        // ColumnExpression is always NULL, so every column is escaped by name. Primary keys and
        // system schemas are excluded, and rows follow SEQ_IN_INDEX.
        return @"
SELECT
    s.TABLE_SCHEMA AS TableSchema,
    s.TABLE_NAME AS TableName,
    IF (s.NON_UNIQUE = 0, 'UNIQUE', NULL) AS IsUnique,
    s.INDEX_NAME AS IndexName,
    s.COLUMN_NAME AS ColumnName,
    CAST(NULL AS CHAR) AS ColumnExpression,
    CASE
        WHEN s.INDEX_TYPE = 'SPATIAL' THEN NULL
        ELSE s.SUB_PART
    END AS ColumnLength,
    s.INDEX_TYPE AS IndexType,
    INDEX_COMMENT AS Comment
FROM
    INFORMATION_SCHEMA.STATISTICS AS s
WHERE s.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND s.INDEX_NAME <> 'PRIMARY'
ORDER BY
    TableSchema,
    TableName,
    IndexName,
    SEQ_IN_INDEX;";
    }
}

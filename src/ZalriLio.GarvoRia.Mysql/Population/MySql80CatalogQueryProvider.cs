namespace ZalriLio.GarvoRia.Mysql.Population;

/// <summary>
/// MySQL 8.0 adds functional key parts (STATISTICS.EXPRESSION, with a null COLUMN_NAME).
/// </summary>
internal class MySql80CatalogQueryProvider : MySql57CatalogQueryProvider
{
    /// <summary>
    /// SUB_PART is cast to a signed BIGINT, the long that the index row is read into.
    /// </summary>
    public override string IndexesQuery()
    {
        return @"
SELECT
    s.TABLE_SCHEMA AS TableSchema,
    s.TABLE_NAME AS TableName,
    IF (s.NON_UNIQUE = 0, 'UNIQUE', NULL) AS IsUnique,
    s.INDEX_NAME AS IndexName,
    s.COLUMN_NAME AS ColumnName,
    s.EXPRESSION AS ColumnExpression,
    CAST(CASE
        WHEN s.INDEX_TYPE = 'SPATIAL' THEN NULL
        ELSE s.SUB_PART
    END AS SIGNED) AS ColumnLength,
    s.INDEX_TYPE AS IndexType,
    s.INDEX_COMMENT AS Comment
FROM
    INFORMATION_SCHEMA.STATISTICS AS s
WHERE s.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND s.INDEX_NAME <> 'PRIMARY'
ORDER BY
    TableSchema,
    TableName,
    IndexName,
    s.SEQ_IN_INDEX;";
    }
}

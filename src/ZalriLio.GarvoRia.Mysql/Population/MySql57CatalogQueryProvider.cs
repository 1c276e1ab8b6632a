namespace ZalriLio.GarvoRia.Mysql.Population;

/// <summary>
/// Queries against INFORMATION_SCHEMA as MySQL 5.7 has it; later versions and MariaDB override
/// what differs. The system databases are left out of every query.
/// </summary>
internal class MySql57CatalogQueryProvider : ICatalogQueryProvider
{
    /// <summary>
    /// MySQL's catalog copies of routine and trigger bodies are not trusted (see
    /// InformationSchemaRoutinesWorkarounds), so the bodies come from the SHOW CREATE statements.
    /// </summary>
    public virtual bool CanTrustRoutineDefinition => false;

    public virtual bool CanTrustTriggerDefinition => false;

    public virtual string DatabasesQuery()
    {
        return @"
SELECT
    s.SCHEMA_NAME AS Name
FROM
    INFORMATION_SCHEMA.SCHEMATA AS s
WHERE s.SCHEMA_NAME NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
ORDER BY
    Name;";
    }

    public virtual string TablesQuery()
    {
        return @"
SELECT
    t.TABLE_NAME AS TableName,
    t.TABLE_SCHEMA AS DbName,
    t.TABLE_COMMENT AS Comment
FROM
    INFORMATION_SCHEMA.TABLES AS t
WHERE t.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND t.TABLE_TYPE = 'BASE TABLE'
ORDER BY
    DbName,
    TableName;";
    }

    /// <summary>
    /// Columns of views come back too; only those of the tables above are used.
    /// </summary>
    public virtual string TableColumnsQuery()
    {
        return @"
SELECT
    c.TABLE_SCHEMA AS DbName,
    c.TABLE_NAME AS TableName,
    c.COLUMN_NAME AS ColumnName,
    c.COLUMN_TYPE AS DataType,
    c.IS_NULLABLE AS IsNullable,
    c.COLUMN_DEFAULT AS DefaultValue,
    c.COLUMN_COMMENT AS Comment,
    c.EXTRA AS Extra
FROM
    INFORMATION_SCHEMA.COLUMNS AS c
WHERE c.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
ORDER BY
    DbName,
    TableName,
    c.ORDINAL_POSITION;";
    }

    public virtual string TablePrimaryKeysQuery()
    {
        return @"
SELECT
    s.TABLE_SCHEMA AS TableDbName,
    s.TABLE_NAME AS TableName,
    s.COLUMN_NAME AS ColumnName
FROM
    INFORMATION_SCHEMA.STATISTICS AS s
WHERE s.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND s.INDEX_NAME = 'PRIMARY'
ORDER BY
    TableDbName,
    TableName,
    s.SEQ_IN_INDEX;";
    }

    /// <summary>
    /// This catalog gives no functional key parts, so ColumnExpression is always null and every
    /// column is named.
    /// </summary>
    public virtual string IndexesQuery()
    {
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

    /// <summary>
    /// One row per column of each key, in key order on both sides.
    /// </summary>
    public virtual string ForeignKeysQuery()
    {
        return @"
SELECT
    rc.CONSTRAINT_NAME AS ConstraintName,
    k.TABLE_SCHEMA AS TableSchema,
    k.TABLE_NAME AS TableName,
    k.COLUMN_NAME AS ColumnName,
    k.REFERENCED_TABLE_SCHEMA AS ReferencedTableSchema,
    k.REFERENCED_TABLE_NAME AS ReferencedTableName,
    k.REFERENCED_COLUMN_NAME AS ReferencedColumnName,
    rc.UPDATE_RULE AS UpdateRule,
    rc.DELETE_RULE AS DeleteRule
FROM
    INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS rc
    JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS k
        ON k.CONSTRAINT_SCHEMA = rc.CONSTRAINT_SCHEMA
        AND k.CONSTRAINT_NAME = rc.CONSTRAINT_NAME
        AND k.TABLE_NAME = rc.TABLE_NAME
WHERE rc.CONSTRAINT_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
ORDER BY
    TableSchema,
    TableName,
    ConstraintName,
    k.ORDINAL_POSITION;";
    }

    /// <summary>
    /// A definition the login may not see comes back empty; NULLIF makes it the null that
    /// ViewPopulation reports.
    /// </summary>
    public virtual string ViewsQuery()
    {
        return @"
SELECT
    v.TABLE_SCHEMA AS TableSchema,
    v.TABLE_NAME AS TableName,
    NULLIF(v.VIEW_DEFINITION, '') AS ViewDefinition,
    v.SECURITY_TYPE AS SecurityType
FROM
    INFORMATION_SCHEMA.VIEWS AS v
WHERE v.TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
ORDER BY
    TableSchema,
    TableName;";
    }

    /// <summary>
    /// One row per parameter, in parameter order; a procedure without parameters gets one row with
    /// null parameter columns.
    /// </summary>
    public virtual string ProceduresQuery()
    {
        return @"
SELECT
    r.ROUTINE_SCHEMA AS SchemaName,
    r.ROUTINE_NAME AS ProcedureName,
    r.ROUTINE_DEFINITION AS Text,
    p.PARAMETER_NAME AS ParameterName,
    p.DTD_IDENTIFIER AS ParameterDataType,
    p.PARAMETER_MODE AS ParameterMode,
    r.IS_DETERMINISTIC AS IsDeterministic,
    r.SQL_DATA_ACCESS AS DataAccess,
    r.SECURITY_TYPE AS SecurityType,
    r.ROUTINE_COMMENT AS Comment
FROM
    INFORMATION_SCHEMA.ROUTINES AS r
    LEFT JOIN INFORMATION_SCHEMA.PARAMETERS AS p
        ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA
        AND p.SPECIFIC_NAME = r.SPECIFIC_NAME
        AND p.ROUTINE_TYPE = r.ROUTINE_TYPE
WHERE r.ROUTINE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND r.ROUTINE_TYPE = 'PROCEDURE'
ORDER BY
    SchemaName,
    ProcedureName,
    p.ORDINAL_POSITION;";
    }

    /// <summary>
    /// The return value is parameter 0 (no name, the return type as its type), so it comes first in
    /// each function's rows, followed by one row per parameter.
    /// </summary>
    public virtual string FunctionsQuery()
    {
        return @"
SELECT
    r.ROUTINE_SCHEMA AS SchemaName,
    r.ROUTINE_NAME AS FunctionName,
    r.ROUTINE_DEFINITION AS Text,
    p.PARAMETER_NAME AS ParameterName,
    p.DTD_IDENTIFIER AS ParameterDataType,
    r.IS_DETERMINISTIC AS IsDeterministic,
    r.ROUTINE_COMMENT AS Comment,
    r.SQL_DATA_ACCESS AS DataAccess,
    r.SECURITY_TYPE AS SecurityType
FROM
    INFORMATION_SCHEMA.ROUTINES AS r
    JOIN INFORMATION_SCHEMA.PARAMETERS AS p
        ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA
        AND p.SPECIFIC_NAME = r.SPECIFIC_NAME
        AND p.ROUTINE_TYPE = r.ROUTINE_TYPE
WHERE r.ROUTINE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
AND r.ROUTINE_TYPE = 'FUNCTION'
ORDER BY
    SchemaName,
    FunctionName,
    p.ORDINAL_POSITION;";
    }

    public virtual string TriggersQuery()
    {
        return @"
SELECT
    t.TRIGGER_SCHEMA AS TriggerSchema,
    t.TRIGGER_NAME AS TriggerName,
    t.EVENT_MANIPULATION AS EventManipulation,
    t.EVENT_OBJECT_TABLE AS EventObjectTable,
    t.ACTION_ORIENTATION AS ActionOrientation,
    t.ACTION_TIMING AS ActionTiming,
    t.ACTION_STATEMENT AS ActionStatement
FROM
    INFORMATION_SCHEMA.TRIGGERS AS t
WHERE t.TRIGGER_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')
ORDER BY
    TriggerSchema,
    TriggerName;";
    }
}

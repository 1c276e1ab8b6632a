/*
 * Supplies the SQL text used to read catalog metadata from a Postgres 10 server. It overrides the
 * sequence, trigger, table, table-column, unsupported-object and collation queries of the
 * Postgres9 provider and inherits the rest. Each method returns a fixed string, and the providers
 * for later versions derive from this one and replace single queries. Most queries skip
 * information_schema and schemas named pg_%, and sort by schema and then object name so results
 * come back in a stable order.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres10CatalogQueryProvider : Postgres9CatalogQueryProvider
{
    /// <summary>
    /// One row per sequence in a user schema, with its type and parameters from pg_sequence, its
    /// privileges and owner, and the table and column it depends on through pg_depend; those three
    /// stay null when there is no such dependency. Sequences with an internal dependency, as
    /// identity-column sequences have, are left out.
    /// </summary>
    public override string SequenceQuery()
    {
        return @"WITH user_namespaces AS (
    SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
    WHERE n.nspname <> 'information_schema'
    AND n.nspname NOT LIKE 'pg_%'
)
SELECT
    n.nspname,
    c.relname,
    format_type(s.seqtypid, NULL) AS typname,
    s.seqstart,
    s.seqincrement,
    s.seqmax,
    s.seqmin,
    s.seqcache,
    s.seqcycle,
    rt.relname AS rtname,
    rtn.nspname AS rtnamespace,
    rta.attname AS rtcolumn,
    c.relacl::text[] AS privileges,
    r.rolname AS owner
FROM pg_catalog.pg_sequence s
JOIN pg_catalog.pg_class c ON c.oid = seqrelid
JOIN user_namespaces n ON n.oid = c.relnamespace
LEFT JOIN pg_catalog.pg_depend d ON d.objid = c.oid AND d.refclassid = 'pg_catalog.pg_class'::regclass
LEFT JOIN pg_catalog.pg_class rt ON rt.oid = d.refobjid
LEFT JOIN pg_catalog.pg_attribute rta ON rta.attrelid = d.refobjid AND rta.attnum = d.refobjsubid
LEFT JOIN user_namespaces rtn ON rtn.oid = rt.relnamespace
LEFT JOIN pg_roles AS  r ON c.relowner = r.oid
WHERE NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = c.oid AND deptype = 'i')
ORDER BY nspname, relname;";
    }

    /// <summary>
    /// Lists user triggers, skipping internal ones and those whose trigger function an extension
    /// owns (deptype 'e'). The empty search_path makes pg_get_triggerdef schema-qualify every name,
    /// and SET LOCAL limits that to the current transaction. updatecolumns turns tgattr's column
    /// numbers into names in their stored order.
    /// </summary>
    public override string TriggerQuery()
    {
        return @"SET LOCAL search_path = '';

SELECT
    t.tgname,
    c.relname,
    cn.nspname AS relnspname,
    t.tgtype,
    p.proname,
    pn.nspname AS pronspname,
    t.tgnargs,
    t.tgargs,
    t.tgdeferrable,
    t.tginitdeferred,
    t.tgconstraint IS DISTINCT FROM 0 AS tgisconstraint,
    pg_get_triggerdef(t.oid) AS triggerdef,
    t.tgoldtable,
    t.tgnewtable,
    CASE
        WHEN array_length(tgattr::int2[], 1) = 0 THEN null
        ELSE array(
            SELECT a.attname
            FROM unnest(tgattr) WITH ORDINALITY AS attrs(num, colorder)
            LEFT JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum = attrs.num
            ORDER BY attrs.colorder ASC
        )::text[]
    END AS updatecolumns
FROM
    pg_catalog.pg_trigger t
    INNER JOIN pg_class c ON c.oid = t.tgrelid
    INNER JOIN pg_namespace cn ON cn.oid = c.relnamespace
    INNER JOIN pg_proc p ON p.oid = t.tgfoid
    INNER JOIN pg_namespace pn ON pn.oid = p.pronamespace
WHERE
    NOT t.tgisinternal
    AND cn.nspname NOT LIKE 'pg_%'
    AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_proc'::regclass AND objid = p.oid AND deptype = 'e')
    ORDER BY relnspname, c.relname, t.tgname;";
    }

    /// <summary>
    /// Ordinary ('r') and partitioned ('p') tables in user schemas that no extension owns; the
    /// parent name and schema come from pg_inherits only when the table is itself a partition.
    /// partitionkey maps partattrs to names in key order, and an expression entry has attnum 0, so
    /// it matches no attribute and gives null while its text arrives in partitionexpr. For an
    /// unpartitioned table partattrs is null, giving an empty array.
    /// </summary>
    public override string TableQuery()
    {
        return @"SELECT
    c.relname,
    (SELECT nspname FROM pg_catalog.pg_namespace WHERE oid = c.relnamespace ) AS nspname,
    c.relkind,
    p.relname AS parentrelname,
    np.nspname AS parentnspname,
    pt.partstrat,
    array(
        SELECT a.attname
        FROM unnest(partattrs) WITH ORDINALITY AS attrs(num, colorder)
                 LEFT JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum = attrs.num
        ORDER BY attrs.colorder ASC
    )::text[] as partitionkey,
    pg_get_expr(pt.partexprs, c.oid) AS partitionexpr,
    pg_get_expr(c.relpartbound, c.oid) AS partitionbound,
    c.relacl::text[] AS privileges,
    r.rolname AS owner
FROM
    pg_catalog.pg_class c
    LEFT JOIN pg_partitioned_table pt ON c.oid = pt.partrelid
    LEFT JOIN pg_inherits AS i ON i.inhrelid = c.oid AND c.relispartition
    LEFT JOIN pg_class p ON i.inhparent = p.oid
    LEFT JOIN pg_namespace AS np ON p.relnamespace = np.oid
    LEFT JOIN pg_roles AS  r ON c.relowner = r.oid
WHERE
        c.relnamespace NOT IN (SELECT oid FROM pg_catalog.pg_namespace WHERE nspname LIKE 'pg_%' OR nspname = 'information_schema')
  AND c.relkind IN ('r', 'p')
  AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = c.oid AND deptype = 'e')
ORDER BY nspname, c.relname;";
    }

    /// <summary>
    /// Columns of user, non-extension tables in attnum order, where attnum &gt;= 0 drops system
    /// columns. attgenerated is a constant so rows match the shape of the Postgres12 query, which
    /// reads the real value. The empty search_path makes format_type and pg_get_expr qualify names.
    /// </summary>
    public override string TableColumnQuery()
    {
        return @"SET LOCAL search_path = '';

SELECT
    a.attnum,
    cn.nspname AS relnspname,
    c.relname,
    a.attname,
    format_type(a.atttypid, a.atttypmod) AS typname,
    a.attnotnull,
    pg_get_expr(d.adbin, d.adrelid) AS attdefexpr,
    a.attidentity,
    0::char AS attgenerated,
    cln.nspname AS collnspname,
    cl.collname AS collname,
    a.attacl::text[] AS privileges
FROM pg_catalog.pg_attribute a
JOIN pg_catalog.pg_type t ON a.atttypid = t.oid
JOIN pg_catalog.pg_class c ON a.attrelid = c.oid
JOIN pg_catalog.pg_namespace cn ON c.relnamespace = cn.oid
JOIN pg_catalog.pg_namespace tn ON t.typnamespace = tn.oid
LEFT JOIN pg_catalog.pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
LEFT JOIN pg_catalog.pg_collation cl ON cl.oid = a.attcollation
LEFT JOIN pg_catalog.pg_namespace cln ON cln.oid = cl.collnamespace
WHERE cn.nspname <> 'information_schema' AND cn.nspname NOT LIKE 'pg_%'
    AND c.relkind in ('r', 'p')
    AND a.attnum >= 0
    AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = c.oid AND deptype = 'e')
ORDER BY relnspname, c.relname, a.attnum;";
    }

    /// <summary>
    /// Six rows, one per category (collation, event-trigger, materialized-view, role, type,
    /// table-partition), each with a boolean saying whether any such object exists, sorted by
    /// category. The type check ignores domains ('d') and enums ('e'). It also ignores the row
    /// types of tables and views, their arrays (a leading underscore), and sequences' row types.
    /// </summary>
    public override string UnsupportedObjectsQuery()
    {
        return @"WITH user_namespaces AS (SELECT n.oid
                         FROM pg_catalog.pg_namespace n
                         WHERE n.nspname <> 'information_schema'
                           AND n.nspname NOT LIKE 'pg_%'),

     user_tables AS (SELECT c.relname
                     FROM pg_catalog.pg_class c
                     WHERE c.relnamespace IN (SELECT oid FROM user_namespaces)
                       AND c.relkind IN ('r', 'p', 'v')),

     user_sequences AS (SELECT c.relname
                        FROM pg_catalog.pg_sequence s
                                 JOIN pg_catalog.pg_class c ON c.oid = seqrelid
                                 JOIN user_namespaces n ON n.oid = c.relnamespace
                                 LEFT JOIN pg_catalog.pg_depend d
                                           ON d.objid = c.oid AND d.refclassid = 'pg_catalog.pg_class'::regclass
                                 LEFT JOIN pg_catalog.pg_class rt ON rt.oid = d.refobjid
                                 LEFT JOIN pg_catalog.pg_attribute rta
                                           ON rta.attrelid = d.refobjid AND rta.attnum = d.refobjsubid
                                 LEFT JOIN user_namespaces rtn ON rtn.oid = rt.relnamespace)

SELECT 'collation' AS type,
       exists(SELECT 1
              FROM pg_collation
                       LEFT JOIN pg_namespace ON pg_collation.collnamespace = pg_namespace.oid
              WHERE pg_namespace.oid IN (SELECT oid FROM user_namespaces))

UNION
SELECT 'event-trigger' AS type, exists(SELECT 1 FROM pg_event_trigger)

UNION
SELECT 'materialized-view' AS type,
       exists(SELECT 1
              FROM pg_class
                       LEFT JOIN pg_namespace ON pg_class.relnamespace = pg_namespace.oid
              WHERE pg_namespace.oid IN (SELECT oid FROM user_namespaces)
                AND pg_class.relkind = 'm')

UNION
SELECT 'role' AS type,
       exists(SELECT 1
              FROM pg_roles
              WHERE rolname NOT LIKE 'pg_%' AND rolname NOT LIKE 'spawn_admin_%' AND rolname <> 'postgres')

UNION
SELECT 'type' AS type,
       exists(SELECT 1
              FROM pg_type
                       LEFT JOIN pg_namespace pn ON pn.oid = pg_type.typnamespace
              WHERE typtype NOT IN ('d', 'e')
                AND pn.oid IN (SELECT oid FROM user_namespaces)
                AND typname NOT IN (SELECT relname FROM user_tables)
                AND typname NOT IN (SELECT CONCAT('_', relname) FROM user_tables)
                AND typname NOT IN (SELECT relname FROM user_sequences))
UNION
SELECT 'table-partition' AS type,
        exists(SELECT 1
            FROM pg_class c
            JOIN user_namespaces un ON un.oid = c.relnamespace
            WHERE c.relispartition)
ORDER BY type;";
    }

    /// <summary>
    /// collisdeterministic is fixed to true. collcollate and collctype are returned only for libc
    /// ('c') collations, and colliculocale takes collcollate only for ICU ('i') ones, leaving null
    /// otherwise.
    /// </summary>
    public override string CollationQuery()
    {
        return @"WITH user_namespaces AS (
    SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
    WHERE n.nspname <> 'information_schema'
    AND n.nspname NOT LIKE 'pg_%'
)
SELECT
    nspname,
    collname,
    collprovider,
    true AS collisdeterministic,
    CASE WHEN collprovider = 'c' THEN collcollate END AS collcollate,
    CASE WHEN collprovider = 'c' THEN collctype END AS collctype,
    CASE WHEN collprovider = 'i' THEN collcollate END AS colliculocale
FROM pg_catalog.pg_collation c
JOIN user_namespaces n ON (n.oid = c.collnamespace)
ORDER BY nspname, collname;";
    }
}

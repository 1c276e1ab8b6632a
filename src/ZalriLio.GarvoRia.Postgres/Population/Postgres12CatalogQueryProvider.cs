/*
 * Replaces two Postgres10 queries so that they read catalog columns the Postgres10 versions fill
 * with constants: the table-column query reads attgenerated and the collation query reads
 * collisdeterministic.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres12CatalogQueryProvider : Postgres11CatalogQueryProvider
{
    /// <summary>
    /// Identical to the Postgres10 column query except that attgenerated comes from pg_attribute,
    /// so each column reports its real generated kind instead of a constant.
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
    a.attgenerated,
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
    /// Only collisdeterministic changes here. collcollate and collctype are still returned only for
    /// libc ('c') collations, and colliculocale only for ICU ('i') ones, taken from collcollate.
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
    collisdeterministic,
    CASE WHEN collprovider = 'c' THEN collcollate END AS collcollate,
    CASE WHEN collprovider = 'c' THEN collctype END AS collctype,
    CASE WHEN collprovider = 'i' THEN collcollate END AS colliculocale
FROM pg_catalog.pg_collation c
JOIN user_namespaces n ON (n.oid = c.collnamespace)
ORDER BY nspname, collname;";
    }
}

/*
 * Overrides only the collation query, reading collcollate, collctype and colliculocale straight
 * from pg_collation for every provider rather than masking them by provider as the Postgres12
 * query does.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres15CatalogQueryProvider : Postgres14CatalogQueryProvider
{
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
    collcollate,
    collctype,
    colliculocale
FROM pg_catalog.pg_collation c
JOIN user_namespaces n ON (n.oid = c.collnamespace)
ORDER BY nspname, collname;";
    }
}

/*
 * Adds to the Postgres10 queries a function query. It returns user functions ('f') and procedures
 * ('p') with their argument types, modes, names and defaults, plus return type, language,
 * volatility, body, privileges and owner.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres11CatalogQueryProvider : Postgres10CatalogQueryProvider
{
    /// <summary>
    /// Functions owned by an extension are skipped. The empty search_path makes format_type and
    /// pg_get_function_result schema-qualify type names, and WITH ORDINALITY keeps argument type
    /// names in declared order.
    /// </summary>
    public override string FunctionQuery()
    {
        return @"SET LOCAL search_path = '';

SELECT
    ns.nspname AS Namespace,
    p.proname AS Name,

    -- proallargtypes will be NULL if all args are IN args, so we
    -- fall back to proargtypes in that case.
    array(
        SELECT format_type(typid, NULL)
        FROM unnest(coalesce(proallargtypes, proargtypes)) WITH ORDINALITY AS argtypes(typid, typnum)
        ORDER BY argtypes.typnum
    ) AS ArgTypeNames,

    -- proargmodes will be null if all args are IN args.
    p.proArgModes AS ArgModes,

    -- proargnames will be null if no args have names.
    p.proArgNames AS ArgNames,
    pg_get_expr(p.proargdefaults, 0) AS ArgDefaults,
    pg_get_function_result(p.oid) AS ReturnTypeName,
    l.lanname AS Language,
    p.provolatile AS Volatility,
    p.prokind AS Kind,
    p.prosrc AS Text,
    p.probin AS BinaryName,
    p.proacl::text[] as Privileges,
    r.rolname as Owner
FROM pg_catalog.pg_proc AS p
     LEFT JOIN pg_catalog.pg_language AS l ON l.oid = p.prolang
     LEFT JOIN pg_catalog.pg_namespace AS ns ON ns.oid = p.pronamespace
     LEFT JOIN pg_roles AS r on r.oid = p.proowner
WHERE NOT ns.nspname LIKE ANY (ARRAY['information_schema', 'pg_%'])
  AND p.prokind IN ('f', 'p')
  AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_proc'::regclass AND objid = p.oid AND deptype = 'e')
ORDER BY Namespace, Name;";
    }
}

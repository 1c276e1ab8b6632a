/*
 * Supplies the SQL text that reads a PostgreSQL database's schema from its system catalogs, one
 * method per kind of object, through ICatalogQueryProvider. Each method only returns a string and
 * keeps no state, so the methods can be called in any order. Many queries drop information_schema,
 * schemas matching pg_%, and objects an extension owns (a pg_depend row with deptype 'e'), and
 * many sort by schema then name. Some result columns are fixed constants, such as NULL or an empty
 * char, rather than catalog reads. The virtual methods let a derived provider replace single
 * queries.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres9CatalogQueryProvider : ICatalogQueryProvider
{
    /// <summary>
    /// Lists user aggregates with their argument signature, state type and transition function.
    /// Both array subqueries unnest the same argument-type list and sort by the same WITH
    /// ORDINALITY index, so element n of ArgTypeNamespaces and ArgTypeNames describes the same
    /// argument. Unlike FunctionQuery, absent modes and names are filled in. For an aggregate over
    /// two unnamed IN arguments, pronargs is 2, so ArgModes becomes {i,i} and ArgNames becomes
    /// {NULL,NULL}. State type and transition function come through LEFT JOINs, so their columns
    /// are NULL when no match is found.
    /// </summary>
    public string AggregateQuery() =>
        """
        SELECT
            proc_namespace.nspname AS Namespace,
            pg_proc.proname AS Name,

            -- same as above, but grabbing type namespaces.
            -- There's probably a way to do this with less duplication?
            array(
                SELECT nspname
                FROM unnest(coalesce(pg_proc.proallargtypes, pg_proc.proargtypes)) WITH ORDINALITY AS arg(argtype, index)
                JOIN pg_catalog.pg_type ON pg_type.oid = arg.argtype
                JOIN pg_catalog.pg_namespace ON pg_type.typnamespace = pg_namespace.oid
                ORDER BY arg.index
            ) AS ArgTypeNamespaces,

            -- proallargtypes will be NULL if all args are IN args, so we
            -- fall back to proargtypes in that case.
            array(
                SELECT typname
                FROM unnest(coalesce(pg_proc.proallargtypes, pg_proc.proargtypes)) WITH ORDINALITY AS arg(argtype, index)
                JOIN pg_type ON pg_type.oid = arg.argtype
                ORDER BY arg.index
            ) AS ArgTypeNames,

            -- proargmodes will be null if all args are IN args.
            coalesce(pg_proc.proargmodes, array_fill('i'::"char", array[pg_proc.pronargs])) AS ArgModes,
            -- proargnames will be null if no args have names.
            coalesce(pg_proc.proargnames, array_fill(NULL::text, array[pg_proc.pronargs])) AS ArgNames,

            state_type_namespace.nspname AS StateTypeNamespace,
            state_type.typname AS StateTypeName,
            transition_function.proname AS TransitionFunctionName,
            transition_function_namespace.nspname AS TransitionFunctionNamespace

        FROM pg_catalog.pg_aggregate
        INNER JOIN pg_catalog.pg_proc ON aggfnoid = pg_proc.oid
        LEFT JOIN pg_catalog.pg_namespace proc_namespace        ON proc_namespace.oid = pronamespace
        LEFT JOIN pg_catalog.pg_type      state_type            ON state_type.oid = aggtranstype
        LEFT JOIN pg_catalog.pg_namespace state_type_namespace  ON state_type_namespace.oid = state_type.typnamespace
        LEFT JOIN pg_catalog.pg_proc      transition_function   ON transition_function.oid = aggtransfn
        LEFT JOIN pg_catalog.pg_namespace transition_function_namespace ON transition_function_namespace.oid = transition_function.pronamespace
        WHERE proc_namespace.nspname <> 'information_schema' AND proc_namespace.nspname NOT LIKE 'pg_%'
            AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_proc'::regclass AND objid = pg_proc.oid AND deptype = 'e')
        ORDER BY Namespace, Name;
        """;

    /// <summary>
    /// Returns standalone composite types (their pg_class row has relkind 'c') with owner, ACL and
    /// three attribute arrays. Each array skips dropped attributes and sorts by attnum, so index n
    /// lines up across attnames, atttypes and attcollations. A collation oid of 0 gives NULL.
    /// Otherwise a leading pg_catalog. is stripped from the identity, so pg_catalog."C" becomes
    /// "C", while collations in other schemas keep their prefix. The empty search_path makes
    /// format_type schema-qualify types outside pg_catalog.
    /// </summary>
    public string CompositeTypeQuery() =>
        """
        SET LOCAL search_path = '';

        WITH user_namespaces AS (
            SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
            WHERE n.nspname <> 'information_schema'
                AND n.nspname NOT LIKE 'pg_%'
        )

        SELECT
            un.nspname AS namespace,
            pt.typname AS name,
            r.rolname AS owner,
            array(
                    SELECT attname FROM pg_attribute
                    WHERE attrelid=pt.typrelid AND NOT attisdropped
                    ORDER BY attnum
            ) AS attnames,
            array(
                    SELECT format_type(atttypid, atttypmod) AS type FROM pg_attribute
                    WHERE attrelid=pt.typrelid AND NOT attisdropped
                    ORDER BY attnum
            ) AS atttypes,
            array (
                SELECT CASE
                    WHEN a.attcollation = 0 THEN NULL
                    ELSE regexp_replace(
                        (pg_identify_object('pg_collation'::regclass, a.attcollation, 0))."identity",
                        '^pg_catalog\.',
                        '')
                    END
                FROM pg_attribute a
                WHERE attrelid=pt.typrelid AND NOT attisdropped
                ORDER BY attnum
            )::text[] as attcollations,
            pt.typacl::text[] as privileges
        FROM pg_catalog.pg_type AS pt
        RIGHT JOIN user_namespaces AS un ON un.oid=pt.typnamespace
        INNER JOIN pg_class AS pc ON pt.typrelid=pc.oid
        LEFT JOIN pg_roles AS  r ON pt.typowner = r.oid
        WHERE pc.relkind='c'
        AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_type'::regclass AND objid = pt.oid AND deptype = 'e')
        ORDER BY namespace, name;
        """;

    /// <summary>
    /// Returns one row per installed extension with its schema and installed version. Extension
    /// names are unique within a database, so sorting by name alone gives a stable order.
    /// </summary>
    public string ExtensionQuery() =>
        """
        SET LOCAL search_path = '';

        SELECT
            extname AS extension_name,
            nspname AS schema,
            extversion AS version
        FROM pg_extension e
        JOIN pg_namespace t ON e.extnamespace = t.oid
        WHERE t.nspname <> 'information_schema' AND t.nspname NOT LIKE 'pg_%'
        ORDER BY extension_name;
        """;

    /// <summary>
    /// Lists foreign-key constraints (contype 'f') with the tables and schemas on both sides.
    /// conkey and confkey are unnested WITH ORDINALITY, and each attribute number is resolved
    /// against its own table (conrelid or confrelid). As a result, the n-th referencing column
    /// pairs with the n-th referenced column: FOREIGN KEY (a, b) REFERENCES t (x, y) yields {a,b}
    /// and {x,y}. on_update and on_delete are the one-character action codes stored in
    /// pg_constraint. The extension check applies to the referencing table.
    /// </summary>
    public string ForeignKeyQuery() =>
        """
        SELECT
            conname AS fk_name,
            t.relname AS referencing_table_name,
            tn.nspname AS referencing_table_schema,
            rt.relname AS referenced_table_name,
            rtn.nspname AS referenced_table_schema,

            array(
                SELECT (SELECT attname FROM pg_attribute
                        WHERE attrelid = c.conrelid AND attnum = attnums.num)
                FROM unnest(conkey) WITH ORDINALITY AS attnums(num, colorder)
                ORDER BY attnums.colorder ASC
            )::text[] AS referencing_columns,

            array(
                SELECT  (SELECT attname FROM pg_attribute
                        WHERE attrelid = c.confrelid AND attnum = attnums.num)
                FROM unnest(confkey) WITH ORDINALITY AS attnums(num, colorder)
                ORDER BY attnums.colorder ASC
            )::text[] AS referenced_columns,

            confupdtype AS on_update,
            confdeltype AS on_delete

        FROM pg_catalog.pg_constraint c
        LEFT JOIN pg_catalog.pg_class t ON t.oid = c.conrelid
        LEFT JOIN pg_catalog.pg_namespace tn ON tn.oid = t.relnamespace
        LEFT JOIN pg_catalog.pg_class rt ON rt.oid = c.confrelid
        LEFT JOIN pg_catalog.pg_namespace rtn ON rtn.oid = rt.relnamespace
        WHERE contype = 'f'
        AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = t.oid AND deptype = 'e')
        ORDER BY referencing_table_schema, referencing_table_name, fk_name;
        """;

    /// <summary>
    /// Lists functions. NOT proisagg leaves aggregates to AggregateQuery. Argument types fall back
    /// from proallargtypes to proargtypes, are sorted by position, and are rendered by format_type.
    /// Under the empty search_path, types outside pg_catalog therefore appear schema-qualified.
    /// ArgModes and ArgNames are passed through raw and are NULL when every argument is IN or none
    /// is named, so readers must allow NULL there. Kind is always 'f'. SET LOCAL lasts only until
    /// the current transaction ends.
    /// </summary>
    public virtual string FunctionQuery() =>
        """
        SET LOCAL search_path = '';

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
            format_type(p.prorettype, NULL) AS ReturnTypeName,
            l.lanname AS Language,
            p.provolatile AS Volatility,
            'f'::text AS Kind,
            p.prosrc AS Text,
            p.probin AS BinaryName,
            p.proacl::text[] as Privileges,
            r.rolname as Owner
        FROM pg_catalog.pg_proc AS p
             LEFT JOIN pg_catalog.pg_language AS l ON l.oid = prolang
             LEFT JOIN pg_catalog.pg_namespace AS ns ON ns.oid = pronamespace
             LEFT JOIN pg_roles AS r on r.oid = p.proowner
        WHERE NOT ns.nspname LIKE ANY (ARRAY['information_schema', 'pg_%'])
          AND NOT proisagg
          AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_proc'::regclass AND objid = p.oid AND deptype = 'e')
        ORDER BY Namespace, Name;
        """;

    /// <summary>
    /// Lists indexes on tables and materialized views (relkind 'r' and 'm'), skipping primary-key
    /// indexes and indexes not marked live. pg_get_indexdef is called once per key position, with a
    /// 1-based column number from WITH ORDINALITY and pretty-printing on, so each element is one
    /// column's text and may be an expression. indcollation holds 0 for a column without a
    /// collation. The LEFT JOINs then give NULL in both collation arrays, which keeps them the same
    /// length as column_definitions.
    /// </summary>
    public string IndexQuery() =>
        """
        SET LOCAL search_path = '';

        SELECT
            i.relname AS index_name,
        	n.nspname AS namespace,
            t.relname AS class_name,
            array(
                SELECT pg_get_indexdef(ix.indexrelid, attindex::integer, true)
                FROM unnest(indkey) WITH ORDINALITY AS atts(attnum, attindex)
                ORDER BY attindex
            )::text[] AS column_definitions,
            array(
                SELECT c.collname
                FROM unnest(indcollation) WITH ORDINALITY AS collations(id, index)
                LEFT JOIN pg_collation c ON collations.id = c.oid
                ORDER BY collations.index
            )::text[] AS column_collations,
            array(
                SELECT n.nspname
                FROM unnest(indcollation) WITH ORDINALITY AS collations(id, index)
                LEFT JOIN pg_collation c ON collations.id = c.oid
                LEFT JOIN pg_namespace n ON c.collnamespace = n.oid
                ORDER BY collations.index
            )::text[] AS column_collation_namespaces,
            ix.indisunique AS is_unique,
            am.amname AS type
        FROM
        	pg_namespace n
            INNER JOIN pg_class t ON n.oid = t.relnamespace
            INNER JOIN pg_index ix ON t.oid = ix.indrelid
            INNER JOIN pg_class i ON i.oid = ix.indexrelid
            INNER JOIN pg_am am ON am.oid=i.relam
        WHERE
            n.nspname NOT LIKE 'pg_%'
            AND t.relkind IN ('r', 'm')
            AND ix.indisprimary = false
            AND ix.indislive = true
        ORDER BY
            namespace,
            class_name,
            index_name;
        """;

    /// <summary>
    /// Returns user schema names in alphabetical order, using the same information_schema and pg_%
    /// exclusion as most queries here.
    /// </summary>
    public string NamespaceQuery() =>
        """
        SELECT nspname
        FROM pg_catalog.pg_namespace
        WHERE nspname <> 'information_schema' AND nspname NOT LIKE 'pg_%'
        ORDER BY nspname;
        """;

    /// <summary>
    /// Reads primary keys from information_schema, one row per key column. A two-column key gives
    /// two rows that share table_schema, table_name and constraint_name, with ordinal_position 1
    /// and 2 fixing the column order. Callers must group rows to rebuild each key. The only schema
    /// filter drops constraints in pg_catalog.
    /// </summary>
    public string PrimaryKeyQuery() =>
        """
        SELECT kcu.table_schema,
               kcu.table_name,
               tco.constraint_name,
               kcu.ordinal_position,
               kcu.column_name
        FROM information_schema.table_constraints tco
                 JOIN information_schema.key_column_usage kcu
                      ON kcu.constraint_name = tco.constraint_name
                          AND kcu.constraint_schema = tco.constraint_schema
                          AND kcu.constraint_name = tco.constraint_name
        WHERE tco.constraint_type = 'PRIMARY KEY' AND tco.constraint_schema != 'pg_catalog'
        ORDER BY kcu.table_schema,
                 kcu.table_name,
                 kcu.ordinal_position;
        """;

    /// <summary>
    /// Returns null instead of SQL. A derived provider can override this to supply a sequence
    /// query.
    /// </summary>
    public virtual string? SequenceQuery() => null;

    /// <summary>
    /// Returns one row per column of ordinary and partitioned tables (relkind 'r' and 'p'). attnum
    /// &gt;= 0 drops system columns, which have negative numbers. The default expression is rebuilt
    /// from pg_attrdef by pg_get_expr and is NULL when the column has no default. attidentity and
    /// attgenerated are constant empty chars in every row. Collation schema and name come through
    /// LEFT JOINs and are NULL for a column without a collation.
    /// </summary>
    public virtual string TableColumnQuery() =>
        """
        SET LOCAL search_path = '';

        SELECT
            a.attnum,
            cn.nspname AS relnspname,
            c.relname,
            a.attname,
            format_type(a.atttypid, a.atttypmod) AS typname,
            a.attnotnull,
            pg_get_expr(d.adbin, d.adrelid) AS attdefexpr,
            ''::"char" as attidentity,
            ''::"char" AS attgenerated,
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
        ORDER BY relnspname, c.relname, a.attnum;
        """;

    /// <summary>
    /// Lists ordinary and partitioned tables with owner and ACL. The parent, strategy, key,
    /// expression and bound columns are constants: NULL, or an empty text array for partitionkey.
    /// So no row carries partition details. Names come straight from catalog columns, so this query
    /// needs no search_path setting.
    /// </summary>
    public virtual string TableQuery() =>
        """
        SELECT
            c.relname,
            (SELECT nspname FROM pg_catalog.pg_namespace WHERE oid = c.relnamespace ) AS nspname,
            c.relkind,
            NULL AS parentrelname,
            NULL AS parentnspname,
            NULL AS partstrat,
            array[]::text[] AS partitionkey,
            NULL AS partitionexpr,
            NULL AS partitionbound,
            c.relacl::text[] AS privileges,
            r.rolname AS owner
        FROM
            pg_catalog.pg_class c
            LEFT JOIN pg_roles AS  r ON c.relowner = r.oid
        WHERE
            c.relnamespace NOT IN (SELECT oid FROM pg_catalog.pg_namespace WHERE nspname LIKE 'pg_%' OR nspname = 'information_schema')
            AND c.relkind IN ('r', 'p')
            AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = c.oid AND deptype = 'e')
        ORDER BY nspname, c.relname;
        """;

    /// <summary>
    /// Lists triggers with their table, trigger function and the schemas of both. NOT tgisinternal
    /// drops triggers the server creates itself. tgisconstraint is true when tgconstraint points at
    /// a constraint. tgoldtable and tgnewtable are constant NULLs. updatecolumns maps the attribute
    /// numbers in tgattr to column names, keeping tgattr's order through WITH ORDINALITY. The
    /// extension check looks at the trigger function, so a trigger whose function an extension owns
    /// is skipped.
    /// </summary>
    public virtual string TriggerQuery() =>
        """
        SET LOCAL search_path = '';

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
            NULL as tgoldtable,
            NULL as tgnewtable,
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
            ORDER BY relnspname, c.relname, t.tgname;
        """;

    /// <summary>
    /// Returns one row per kind of object (collation, event-trigger, materialized-view, role,
    /// type), each with a boolean saying whether any such object exists, sorted by kind. The type
    /// check skips domains and enums (typtype 'd' and 'e') and any type named like a user table or
    /// view, or that name with a leading underscore. For a table named orders, the types orders and
    /// _orders are both skipped. user_tables matches by name only, across all user schemas. The
    /// event-trigger check has no schema filter.
    /// </summary>
    public virtual string UnsupportedObjectsQuery() =>
        """
        WITH user_namespaces AS (SELECT n.oid
                                 FROM pg_catalog.pg_namespace n
                                 WHERE n.nspname <> 'information_schema'
                                   AND n.nspname NOT LIKE 'pg_%'),

             user_tables AS (SELECT c.relname
                             FROM pg_catalog.pg_class c
                             WHERE c.relnamespace IN (SELECT oid FROM user_namespaces)
                               AND c.relkind IN ('r', 'p', 'v'))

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
                        AND typname NOT IN (SELECT CONCAT('_', relname) FROM user_tables))
        ORDER BY type;
        """;

    /// <summary>
    /// Lists domains ('d') and enums ('e') in user schemas. basetypname comes from typbasetype,
    /// which only a domain sets. enumvalues gathers enum labels in enumsortorder, so it is empty
    /// for a domain. typcollname follows the same rule as CompositeTypeQuery: NULL for collation 0,
    /// otherwise the identity without a leading pg_catalog. prefix.
    /// </summary>
    public string UserDefinedTypeQuery() =>
        """
        SET LOCAL search_path = '';

        WITH user_namespaces AS (
            SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
            WHERE n.nspname <> 'information_schema'
            AND n.nspname NOT LIKE 'pg_%'
        )
        SELECT
            t.typname,
            tn.nspname,
            t.typtype,
            format_type(t.typbasetype, t.typtypmod) AS basetypname,
            array(SELECT enumlabel FROM pg_catalog.pg_enum WHERE enumtypid = t.oid ORDER BY enumsortorder) AS enumvalues,
            CASE
                WHEN t.typcollation = 0 THEN NULL
                ELSE regexp_replace(
                    (pg_identify_object('pg_collation'::regclass, t.typcollation, 0))."identity",
                    '^pg_catalog\.',
                    '')
            END as typcollname,
            t.typacl::text[] AS privileges
            , r.rolname as owner
        FROM
            pg_catalog.pg_type t
        JOIN
            user_namespaces tn ON tn.oid = t.typnamespace
        LEFT JOIN
            pg_roles r ON r.oid = t.typowner
        WHERE
            t.typnamespace IN (SELECT oid FROM user_namespaces)
            AND t.typtype IN ('d', 'e')
            AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_type'::regclass AND objid = t.oid AND deptype = 'e')
        ORDER BY tn.nspname, t.typname;
        """;

    /// <summary>
    /// Returns one row per column of views and materialized views (relkind 'v' and 'm'), with types
    /// rendered under the empty search_path. attnum &gt;= 0 drops system columns. Rows are sorted
    /// by schema, view and column number, the same order as TableColumnQuery.
    /// </summary>
    public string ViewColumnQuery() =>
        """
        SET LOCAL search_path = '';

        SELECT
            a.attnum,
            cn.nspname AS relnspname,
            c.relname,
            a.attname,
            format_type(a.atttypid, atttypmod) AS typname
        FROM pg_catalog.pg_attribute a
        JOIN pg_catalog.pg_class c ON a.attrelid = c.oid
        JOIN pg_catalog.pg_namespace cn ON c.relnamespace = cn.oid
        LEFT JOIN pg_catalog.pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
        WHERE cn.nspname <> 'information_schema' AND cn.nspname NOT LIKE 'pg_%'
            AND c.relkind in ('v', 'm')
            AND a.attnum >= 0
        ORDER BY relnspname, c.relname, a.attnum;
        """;

    /// <summary>
    /// Lists views and materialized views with definition text from pg_get_viewdef, the raw
    /// reloptions, owner and ACL. materialized is true only for relkind 'm'. The join on
    /// user_namespaces is what drops system schemas here.
    /// </summary>
    public string ViewQuery() =>
        """
        SET LOCAL search_path = '';

        WITH user_namespaces AS (
            SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
            WHERE n.nspname <> 'information_schema'
            AND n.nspname NOT LIKE 'pg_%'
        )
        SELECT
            n.nspname,
            c.relname,
            pg_get_viewdef(c.oid) AS definition,
            c.reloptions,
            c.relkind = 'm' AS materialized,
            r.rolname AS owner,
            c.relacl::text[] AS privileges
        FROM pg_class c
        LEFT JOIN pg_roles AS  r ON c.relowner = r.oid
        JOIN user_namespaces n ON (n.oid = c.relnamespace)
        WHERE c.relkind IN ('v', 'm')
            AND NOT EXISTS(SELECT 1 FROM pg_depend WHERE classid = 'pg_class'::regclass AND objid = c.oid AND deptype = 'e')
        ORDER BY n.nspname, c.relname;
        """;

    /// <summary>
    /// Lists collations in user schemas with their collate and ctype settings. collprovider,
    /// collisdeterministic and colliculocale are the constants empty char, true and NULL, so every
    /// row reads as deterministic with no provider or ICU locale.
    /// </summary>
    public virtual string CollationQuery() =>
        """
        WITH user_namespaces AS (
            SELECT n.oid, n.nspname FROM pg_catalog.pg_namespace n
            WHERE n.nspname <> 'information_schema'
            AND n.nspname NOT LIKE 'pg_%'
        )
        SELECT
            nspname,
            collname,
            ''::"char" AS collprovider,
            true AS collisdeterministic,
            collcollate,
            collctype,
            NULL AS colliculocale
        FROM pg_catalog.pg_collation c
        JOIN user_namespaces n ON (n.oid = c.collnamespace)
        ORDER BY nspname, collname;
        """;
}

/*
 * Loads table definitions from three catalog queries (tables, columns and primary keys) and
 * assembles one Table object per table row. Column rows are grouped by schema, table and owner,
 * and primary-key rows by schema and constraint. Each group is then matched back to its table row
 * by key. Feature flags decide whether owner, privileges and partitioning details are filled in or
 * left null.
 */
using Dapper;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.Error.SensitiveString;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class TablePopulation
{
    /// <summary>
    /// The three queries run one after another on the same connection, each awaited before the next
    /// starts, and the raw rows are handed to FindTables for assembly.
    /// </summary>
    public static async Task<DatabaseObjectList> PopulateTables(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        var tableRows = await connection.QueryAsync<TableRow>(catalogQueryProvider.TableQuery());
        var columnRows = await connection.QueryAsync<ColumnRow>(catalogQueryProvider.TableColumnQuery());
        var primaryKeyRows = await connection.QueryAsync<PrimaryKeyRow>(catalogQueryProvider.PrimaryKeyQuery());
        return FindTables(tableRows, columnRows, primaryKeyRows, featureFlags);
    }

    private static DatabaseObjectList FindTables(IEnumerable<TableRow> tableRows, IEnumerable<ColumnRow> attributes,
        IEnumerable<PrimaryKeyRow> primaryKeys, IRgcFeatureFlags featureFlags)
    {
        // Materialized once because the rows are walked twice: once to build the owner lookup and
        // again in the main loop.
        var tableRowsList = tableRows.ToArray();
        // Keyed by schema and table name; two table rows with the same pair make ToDictionary
        // throw.
        var ownersLookup = tableRowsList
            .ToDictionary(x => (x.Nspname, x.Relname), x => x.Owner); 
        // The group key includes the owner so it matches the triple looked up in the loop, and the
        // owner is passed on for column privileges. A column row whose schema and table have no
        // table row throws KeyNotFoundException.
        var columns = attributes
            .GroupBy(a => (a.RelNspname, a.Relname, ownersLookup[(a.RelNspname, a.Relname)]))
            .ToDictionary(x => x.Key, x => Columns(x, x.Key.Item3, featureFlags));
        // Rows of one constraint form a single Pk keyed by schema and that constraint's table
        // name, with columns in the order the query returned them.
        var pks = primaryKeys.GroupBy(x => (x.table_schema, x.constraint_name)).ToDictionary(
            x => (x.Key.table_schema, x.First().table_name),
            x => new Pk(x.First().constraint_name, x.Select(r => r.column_name).ToArray())
        );

        var result = new List<DatabaseObject>();
        foreach (var tableRow in tableRowsList)
        {
            // A table with no column rows gets an empty column array instead of being skipped.
            var    columnsForThis = columns.TryGetValue((tableRow.Nspname, tableRow.Relname, tableRow.Owner), out var c) ? c : Array.Empty<DatabaseObject>();
            string[]? partitionKey = null;
            // The flag is nullable, so null counts as off, the same as false.
            if (featureFlags.PostgresPartitionedTables == true && tableRow.PartitionKey.Any())
            {
                partitionKey = tableRow.PartitionKey.ToArray();
                // The catalog leaves a key entry null where that key part is an expression. Those
                // entries take the split expressions in turn, e.g. key [null, "id"] with
                // expression "lower(name)" becomes ["lower(name)", escaped id].
                var columnExpressions = PopulationUtils.SplitExpressions(tableRow.PartitionExpr);
                var expressionIndex = 0;
                for (var i = 0; i < partitionKey.Length; i++)
                {
                    var col = partitionKey[i];
                    if (col is null)
                    {
                        partitionKey[i] = columnExpressions[expressionIndex];
                        expressionIndex++;
                        continue;
                    }

                    partitionKey[i] = PostgresNameEscaping.Escaped(new ObjectName(new[] { col }), false);
                }
            }

            // pk stays null when the table has no primary key, so primaryKey below is null.
            pks.TryGetValue((tableRow.Nspname, tableRow.Relname), out var pk);
            result.Add(Table.Build(
                @namespace: tableRow.Nspname,
                name: tableRow.Relname,
                owner: featureFlags.PostgresPrivileges == true ? tableRow.Owner : null,
                parentName: featureFlags.PostgresPartitionedTables == true ? tableRow.ParentRelname : null,
                parentSchema: featureFlags.PostgresPartitionedTables == true ? tableRow.ParentNspname : null,
                partitionStrategy: featureFlags.PostgresPartitionedTables == true ? PartitionStrategy(tableRow.Partstrat) : null,
                partitionBound: featureFlags.PostgresPartitionedTables == true ? tableRow.PartitionBound : null,
                partitionKey: partitionKey,
                columns: columnsForThis,
                primaryKey: pk?.ToDatabaseObject(),
                privileges: featureFlags.PostgresPrivileges == true ? PrivilegeFromCatalog.FromAclFormat(tableRow.Privileges, tableRow.Owner, true)?.ToArray() : null));
        }


        return new DatabaseObjectList(result);
    }

    private static DatabaseObject[] Columns(IEnumerable<ColumnRow> attributes, string tableOwner,
        IRgcFeatureFlags featureFlags)
    {
        // Sorted by Attnum so columns appear in their catalog position order regardless of query
        // row order.
        return attributes.OrderBy(x => x.Attnum).Select(x => Column(x, tableOwner, featureFlags)).ToArray();
    }

    private static DatabaseObject Column(ColumnRow columnRow,
        string tableOwner,
        IRgcFeatureFlags featureFlags)
    {
        var name = columnRow.Attname;
        var type = columnRow.TypName;
        var notNull = columnRow.AttNotNull;
        var defaultExpression = columnRow.AttDefExpr;
        var generatedAsIdentity = GeneratedAsIdentity(columnRow.AttIdentity);
        var generatedAsExpression = GeneratedAsExpression(columnRow.AttGenerated, columnRow.AttDefExpr);
        var collation = CollationName(columnRow.CollNspName, columnRow.CollName);
        var privileges = featureFlags.PostgresPrivileges == true 
            ? PrivilegeFromCatalog.FromAclFormat(columnRow.Privileges, tableOwner, true)?.ToArray()
            : null; 
        return TableColumn.Build(name, type, notNull, defaultExpression, generatedAsIdentity, generatedAsExpression, collation, privileges);
    }

    /// <summary>
    /// Only a fully qualified collation is reported; a missing schema or name yields null.
    /// </summary>
    private static string? CollationName(string? schema, string? name)
    {
        if (schema is null || name is null)
            return null;
        return TypeModelUtils.StringifyType(schema, name);
    }

    /// <summary>
    /// A generated column's expression is read from the same default-expression field, so it is
    /// returned only for 's'.
    /// </summary>
    private static string? GeneratedAsExpression(char generated, string expression)
    {
        /*
         * s = Generated column
         * anything else: not generated column
         */
        return generated == 's' ? expression : null;
    }

    /// <summary>
    /// Maps the catalog's one-letter strategy code to its SQL keyword; null passes through, and any
    /// other letter throws.
    /// </summary>
    private static string? PartitionStrategy(char? strat)
    { 
        return strat switch
        {
            'l' => "LIST",
            'r' => "RANGE",
            'h' => "HASH",
            null => null,
            _ => throw UnhandledException(KnownSafe($"Unknown partition string strategy returned by query: {strat}")),
        };
    }
    
    /// <summary>
    /// The '\0' character marks a column that is not an identity column; any other unlisted code
    /// throws.
    /// </summary>
    private static string? GeneratedAsIdentity(char attIdentity)
    {
        /*
	     * a = Generated Always as Identity
         * d = Generated By Default as Identity
         * '\0' - not generated
         */
        return attIdentity switch
        {
            '\0' => null,
            'a' => "ALWAYS",
            'd' => "BY DEFAULT",
            _ => throw UnhandledException(KnownSafe($"Unknown column identity type returned by query: {attIdentity}"))
        };
    }

    // ReSharper disable once NotAccessedPositionalProperty.Local - C# 11 generated equality checks do actually check each member.
    private sealed record Pk(
        string ConstraintName,
        string[] Columns
    )
    {
        public DatabaseObject ToDatabaseObject()
        {
            return PrimaryKey.Build(ConstraintName, Columns);
        }
    };

    /// <summary>
    /// Dapper fills these records from the query results, so the query's column names must match
    /// these parameters.
    /// </summary>
    private sealed record ColumnRow(
        short Attnum,
        string RelNspname,
        string Relname,
        string Attname,
        string TypName,
        bool AttNotNull,
        string AttDefExpr, 
        char AttIdentity, 
        char AttGenerated, 
        string? CollNspName, 
        string? CollName, 
        string[] Privileges);

    /// <summary>
    /// PartitionKey holds a null entry for each key part that is an expression; Partstrat is null
    /// when the table is not partitioned.
    /// </summary>
    private sealed record TableRow(
        string Relname,
        string Nspname,
        char Relkind,
        string? ParentRelname,
        string? ParentNspname,
        char? Partstrat,
        string[] PartitionKey,
        string? PartitionExpr,
        string? PartitionBound,
	    string[] Privileges,
        string Owner);
    
    /// <summary>
    /// Parameter names are snake_case to match the primary-key query's column names.
    /// </summary>
    private sealed record PrimaryKeyRow(
        string table_schema,
        string table_name,
        string constraint_name,
        int ordinal_position,
        string column_name);
}

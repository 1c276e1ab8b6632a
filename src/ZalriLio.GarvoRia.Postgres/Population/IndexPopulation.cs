/*
 * Runs the index catalog query and builds one Index model object per returned row. Each index's
 * columns come from three parallel arrays (definitions, collations and collation namespaces)
 * paired up by position. The featureFlags parameter is taken but not read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using static ZalriLio.GarvoRia.Postgres.Model.Index;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.Postgres.Population;

static class IndexPopulation
{
    public static async Task<DatabaseObjectList> PopulateIndexes(ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        return FindIndexes(await connection.QueryAsync<IndexRow>(catalogQueryProvider.IndexQuery()));
    }

    static DatabaseObjectList FindIndexes(IEnumerable<IndexRow> indexRows)
    {
        return new DatabaseObjectList(indexRows.Select(indexRow =>
            Model.Index.Build(indexRow.@namespace, indexRow.index_name, indexRow.class_name, MakeColumns(indexRow),
                indexRow.type, indexRow.is_unique)).ToList());
    }

    static IEnumerable<ColumnFromCatalog> MakeColumns(IndexRow indexRow)
    {
        var definitions = indexRow.column_definitions;
        var collations = indexRow.column_collations;
        var collationNamespaces = indexRow.column_collation_namespaces;

        // Zip stops at the shortest of the three arrays, so extra entries in a longer array are
        // dropped. A null array makes Zip throw, and the Select runs lazily whenever the result is
        // enumerated.
        return definitions
            .Zip(collations, collationNamespaces)
            .Select(x => new ColumnFromCatalog(x.First, x.Second, x.Third));
    }

    /// <summary>
    /// The lower-case names match the query's column names so that Dapper can bind them to the
    /// constructor.
    /// </summary>
    sealed record IndexRow(
        string index_name,
        string @namespace,
        string class_name,
        string[] column_definitions,
        string[] column_collations,
        string[] column_collation_namespaces,
        bool is_unique,
        string type);
}

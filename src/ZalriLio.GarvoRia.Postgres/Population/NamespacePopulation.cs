/*
 * Runs the catalog provider's namespace query on the given connection and turns each returned
 * row's name into a Schema. It returns them as one DatabaseObjectList, in the order the query
 * yields them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class NamespacePopulation
{
    public static async Task<DatabaseObjectList> PopulateNamespaces(ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        var namespacesQuery = catalogQueryProvider.NamespaceQuery();
        var namespaces = await connection.QueryAsync<NamespaceRow>(namespacesQuery);

        return FindSchemas(namespaces);
    }

    private static DatabaseObjectList FindSchemas(IEnumerable<NamespaceRow> namespaces)
    {
        // An empty result gives an empty list. No names are filtered or deduplicated here, so any
        // exclusion of system schemas has to happen in the query.
        return new DatabaseObjectList(namespaces.Select(nsp => Schema.Build(nsp.Nspname)).ToList());
    }

    internal sealed record NamespaceRow(string Nspname);
}

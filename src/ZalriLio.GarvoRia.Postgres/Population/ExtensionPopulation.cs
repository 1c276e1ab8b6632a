/*
 * Reads extensions: the provider's extension query runs through the adapter, and each row becomes
 * a domain extension object built from its name, schema and version, collected into a
 * DatabaseObjectList.
 */
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class ExtensionPopulation
{
    internal static async Task<DatabaseObjectList> PopulateExtensions(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        var extensions = (await connection.QueryAsync<Extension>(catalogQueryProvider.ExtensionQuery())).ToArray()
            .Select<Extension, DatabaseObject>(extensionResult => Model.Extension.Build(extensionResult.extension_name, extensionResult.schema,
                extensionResult.version)).ToList();

        return new DatabaseObjectList(extensions);
    }

    /// <summary>
    /// Row shape that each query result is read into; it shares the name Extension, so the domain
    /// builder is reached as Model.Extension.
    /// </summary>
    private sealed record Extension(string extension_name, string schema, string version);
}

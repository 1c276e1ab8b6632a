/*
 * Builds the Snowflake model of a database. PopulateDefault returns an empty database with no
 * properties. Populate runs the schema and table loads through the adapter under progress tracking
 * and passes the constructor's feature flags to both. It then wraps the resulting objects in a
 * database without properties and fixes object references to include their parents.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.Data.Common;

namespace ZalriLio.GarvoRia.Snowflake.Population;

public class SnowflakeDatabasePopulator : IDatabasePopulator
{
    private readonly IRgcFeatureFlags featureFlags;

    public SnowflakeDatabasePopulator(IRgcFeatureFlags featureFlags)
    {
        this.featureFlags = featureFlags;
    }

    public Task<Database> PopulateDefault()
    {
        return Task.FromResult(new Database(new EngineName("snowflake"), new Dictionary<PropertyName, Property>(), new DatabaseObjectList(Array.Empty<DatabaseObject>())));
    }

    public async Task<(Database, FurData)> Populate(IDatabaseAdapter adapter,
        IRgcProgressReporter progressReporter)
    {
        var queryProvider = new SnowflakeCatalogQueryProvider();

        // Each entry pairs a deferred load call with a label, so nothing is queried until the
        // helper invokes it.
        var objects = await DatabasePopulatorUtils.PopulateObjectsWithProgressTracking(
            new (Func<Task<DatabaseObjectList>>, string)[]
            {
                (() => SchemaPopulation.PopulateSchemas(queryProvider, adapter, featureFlags), "schemas"),
                (() => TablePopulation.PopulateTables(queryProvider, adapter, featureFlags), "tables")
            }
        , progressReporter);

        // The fix-up runs on the whole object list, after schemas and tables have both been
        // loaded.
        var database = new Database(new EngineName("snowflake"),
            new Dictionary<PropertyName, Property>(),
            objects).FixUpObjectReferencesToIncludeParentObjects();

        // No extra data accompanies the populated database.
        return (database, FurData.None);
    }
}

/*
 * Assembles the Snowflake engine as a DbSpecifics bundle: the populator, the adapter factory, the
 * plan scripter and the other per-database strategies, several of them Null or Default
 * implementations.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Snowflake;
using ZalriLio.GarvoRia.Snowflake.Population;
using ZalriLio.GarvoRia.Snowflake.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Snowflake;

public static class SnowflakeDbEngineFactory
{
    public static DbSpecifics CreateEngine(IRgcLogger logger, IRgcFeatureFlags featureFlags,
        IDatabaseAdapterFactory? databaseAdapterFactory = null)
    {
        var populator = new SnowflakeDatabasePopulator(featureFlags);
        // A passed adapter factory is used as is. Only a null one is replaced, by a Snowflake
        // factory that shares the same logger and flags.
        databaseAdapterFactory ??= new SnowflakeDatabaseAdapterFactory(logger, featureFlags);

        // The arguments are positional, so their order must follow the DbSpecifics constructor's
        // parameters.
        return new DbSpecifics(
            populator,
            databaseAdapterFactory,
            new SnowflakePlanScripter(),
            new SnowflakeRebuildDecider(),
            new SnowflakeDependenciesCalculator(),
            new DefaultDatabaseModelMapper(),
            new NullObjectToFilenameMapper(),
            new NullWarningsCalculator(),
            new SnowflakeScriptTaskCounter(),
            new SnowflakeCyclicDependencyResolver(),
            new SnowflakeMetadataProvider(),
            new SnowflakeFurDataPopulator(),
            SnowflakeModelMigrator.Create(),
            new NullEscalationDecider(),
            new NullSchemaMapper(),
            new BasicStringComparer(),
            new NullPlanModifier(),
            new DefaultScriptExecutor(),
            new NullSectionMarkerGenerator());
    }
}

/*
 * Assembles the DbSpecifics bundle for SQLite from SQLite-specific parts, such as the populator,
 * plan scripter and task counter, together with shared default and null parts. A caller can pass
 * its own adapter factory; without one, a SqLiteDatabaseAdapterFactory is built from the logger
 * and feature flags.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.SqLite.Model;
using ZalriLio.GarvoRia.SqLite.PlanGeneration;
using ZalriLio.GarvoRia.SqLite.PlanScripting;
using ZalriLio.GarvoRia.SqLite.Population;

namespace ZalriLio.GarvoRia.SqLite;

public static class SqLiteDbEngineFactory
{
    public static DbSpecifics CreateEngine(
        IRgcLogger logger,
        IRgcFeatureFlags featureFlags,
        IDatabaseAdapterFactory? databaseAdapterFactory = null)
    {
        // Arguments go by position, so their order must match the DbSpecifics parameters; the one
        // named argument sits in its own position, which lets the positional ones after it follow.
        return new DbSpecifics(new SqLiteDatabasePopulator(),
            databaseAdapterFactory ?? new SqLiteDatabaseAdapterFactory(logger, featureFlags),
            new SqLitePlanScripter(),
            new SqLiteRebuildDecider(),
            new SqLiteDependenciesCalculator(),
            new DefaultDatabaseModelMapper(),
            new NullObjectToFilenameMapper(),
            new NullWarningsCalculator(),
            new SqLiteScriptTaskCounter(),
            new SqLiteCyclicDependenciesResolver(),
            new SqLiteMetadataProvider(),
            new SqLiteFurDataPopulator(),
            DatabaseModelMigrator: new NullDatabaseModelMigrator(),
            new NullEscalationDecider(),
            new NullSchemaMapper(),
            new BasicStringComparer(),
            new NullPlanModifier(),
            new DefaultScriptExecutor(),
            new NullSectionMarkerGenerator()
        );
    }
}

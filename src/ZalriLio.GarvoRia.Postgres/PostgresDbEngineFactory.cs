/*
 * Assembles the Postgres engine by bundling one instance of each Postgres-specific component into
 * a single DbSpecifics.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Population;
using ZalriLio.GarvoRia.Postgres.PlanScripting;
using ZalriLio.GarvoRia.Postgres.PlanGeneration;
using ZalriLio.GarvoRia.Postgres.Comparison;
using ZalriLio.GarvoRia.Postgres.Warnings;
using ZalriLio.GarvoRia.Postgres.ScriptExecution;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Reporting;
using PostgresDatabaseAdapterFactory = ZalriLio.GarvoRia.Postgres.Population.PostgresDatabaseAdapterFactory;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.Postgres;

public static class PostgresDbEngineFactory
{
    /// <summary>
    /// A caller-supplied adapter factory replaces the default; when it is null, a
    /// PostgresDatabaseAdapterFactory is built from the same logger and feature flags. The feature
    /// flags reach only the populator and that default adapter factory. Apart from the migrator
    /// obtained through Create, each component is newly constructed on every call.
    /// </summary>
    public static DbSpecifics CreateEngine(IRgcLogger logger, IRgcFeatureFlags featureFlags, IDatabaseAdapterFactory? databaseAdapterFactory = null)
    {
        return new DbSpecifics(
            new PostgresDatabasePopulator(featureFlags),
            databaseAdapterFactory ?? new PostgresDatabaseAdapterFactory(logger, featureFlags),
            new PostgresPlanScripter(),
            new PostgresRebuildDecider(),
            new PostgresDependenciesCalculator(),
            new PostgresDatabaseObjectMapper(),
            new PostgresObjectToFilenameMapper(),
            new PostgresWarningsCalculator(),
            new PostgresScriptTaskCounter(),
            new PostgresCyclicDependencyResolver(),
            new PostgresMetadataProvider(),
            new PostgresFurDataPopulator(),
            PostgresModelMigrator.Create(),
            new PostgresEscalationDecider(),
            new PostgresSchemaMapper(),
            new BasicStringComparer(),
            new PostgresPlanModifier()
            );
    }
}

/*
 * Builds the MySQL engine bundle by passing one MySQL-specific or null-behaviour implementation
 * for each role to the DbSpecifics constructor, in the order that constructor takes them.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Comparison;
using ZalriLio.GarvoRia.Mysql.PlanScripting;
using ZalriLio.GarvoRia.Mysql.Population;
using ZalriLio.GarvoRia.Mysql.Warnings;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Mysql;

public static class MysqlDbEngineFactory
{
    /// <summary>
    /// When no adapter factory is given, a MysqlDatabaseAdapterFactory is built, and it is the only
    /// use of the logger and feature flags. Every other component is created anew on each call,
    /// except the model migrator, which comes from its Create method.
    /// </summary>
    public static DbSpecifics CreateEngine(
        IRgcLogger logger,
        IRgcFeatureFlags featureFlags,
        IDatabaseAdapterFactory databaseAdapterFactory = null
    ) => new(
        new MysqlDatabasePopulator(),
        databaseAdapterFactory ?? new MysqlDatabaseAdapterFactory(logger, featureFlags),
        new MysqlPlanScripter(),
        new MysqlRebuildDecider(),
        new MysqlDependenciesCalculator(),
        new MysqlDatabaseObjectMapper(),
        new MysqlObjectToFilenameMapper(),
        new MysqlWarningsCalculator(),
        new MysqlScriptTaskCounter(),
        new MysqlCyclicDependencyResolver(),
        new MysqlMetadataProvider(),
        new MysqlFurDataPopulator(),
        MysqlModelMigrator.Create(),
        new NullEscalationDecider(),
        new MysqlSchemaMapper(),
        new MysqlStringComparer(),
        new NullPlanModifier(),
        new DefaultScriptExecutor(),
        new NullSectionMarkerGenerator()
    );
}

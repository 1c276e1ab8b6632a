/*
 * Turns an engine id string into a comparison engine, either by loading a plugin assembly through
 * DynamicEngineLoader or by building a GarvoRiaEngine from database-specific parts made by a
 * factory delegate. Build and Build2 share the feature flags and the optional custom adapter
 * factory given to the constructor. Both record each returned engine that implements IDisposable,
 * so those engines stay alive until the builder itself is disposed.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Mysql;
using ZalriLio.GarvoRia.Postgres;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.GarvoRiaAdapter;
using ZalriLio.GarvoRia.Runner;
using ZalriLio.GarvoRia.Snowflake;
using ZalriLio.GarvoRia.SqLite;

namespace ZalriLio.GarvoRia.EngineBuilder;

public class EngineBuilder : IDisposable, IEngineBuilder
{
    private IRgcFeatureFlags _featureFlags;
    private IDatabaseAdapterFactory? _customDatabaseAdapterFactory;
    /// <summary>
    /// Filled by Build and Build2 with each engine that implements IDisposable; Dispose walks it in
    /// insertion order.
    /// </summary>
    private readonly List<IDisposable> _toDispose;

    /// <summary>
    /// The custom adapter factory may be null; it is handed unchanged to every database factory
    /// delegate.
    /// </summary>
    public EngineBuilder(IRgcFeatureFlags featureFlags, IDatabaseAdapterFactory? customDatabaseAdapterFactory = null)
    {
        _featureFlags = featureFlags;
        _customDatabaseAdapterFactory = customDatabaseAdapterFactory;
        _toDispose = new List<IDisposable>();
    }

    public void Dispose()
    {
        _toDispose.ForEach(x => x.Dispose());
    }

    /// <summary>
    /// Builds an engine to be used by GarvoRia.Server
    /// </summary>
    /// <returns>ICompareEngine</returns>
    /// <exception cref="RgcException"></exception>
    public ICompareEngine Build(IRgcLogger logger, EngineName engineName)
    {
        // Matching is exact and case sensitive on JdbcString, so "MySQL" falls to the default arm
        // and throws UnsupportedDatabaseEngine, while "mysql" and "mariadb" both use the MySQL
        // factory. The two plugin ids pass a product name, which fixes the assembly name, and a
        // shorthand, which names the folder the plugin is looked up in.
        ICompareEngine engine = engineName.JdbcString switch
        {
            "sqlserver" => DynamicEngineLoader.LoadEngine(logger, "SqlCompareEngine", "sce"),
            "oracle" => DynamicEngineLoader.LoadEngine(logger, "SchemaCompareOracle", "sco"),
            "postgresql" => CreateGarvoRiaEngine(logger, _featureFlags, PostgresDbEngineFactory.CreateEngine),
            "sqlite" => CreateGarvoRiaEngine(logger, _featureFlags, SqLiteDbEngineFactory.CreateEngine),
            "mysql" or "mariadb" => CreateGarvoRiaEngine(logger, _featureFlags, MysqlDbEngineFactory.CreateEngine),
            "snowflake" => CreateGarvoRiaEngine(logger, _featureFlags, SnowflakeDbEngineFactory.CreateEngine),
            _ => throw new RgcException(ErrorCode.UnsupportedDatabaseEngine,
                SensitiveString.From($"Unknown database engine id: {engineName.JdbcString}. Run 'list-engines' command to see available database engines."))
        };
        // An engine that is not IDisposable is returned without being tracked, so Dispose never
        // touches it.
        if (engine is IDisposable dependency)
        {
            _toDispose.Add(dependency);
        }

        return engine;
    }

    /// <summary>
    /// Builds an engine to be used by GarvoRia.Server
    /// </summary>
    /// <returns>ICompareEngine2</returns>
    /// <exception cref="RgcException"></exception>
    public ICompareEngine2 Build2(IRgcLogger logger, EngineName engineName)
    {
        // Only the four in-process ids are accepted here; "sqlserver" and "oracle" reach the
        // default arm and throw UnsupportedDatabaseEngine.
        ICompareEngine2 engine = engineName.JdbcString switch
        {
            "postgresql" => CreateGarvoRiaEngine2(logger, _featureFlags, PostgresDbEngineFactory.CreateEngine),
            "sqlite" => CreateGarvoRiaEngine2(logger, _featureFlags, SqLiteDbEngineFactory.CreateEngine),
            "mysql" or "mariadb" => CreateGarvoRiaEngine2(logger, _featureFlags, MysqlDbEngineFactory.CreateEngine),
            "snowflake" => CreateGarvoRiaEngine2(logger, _featureFlags, SnowflakeDbEngineFactory.CreateEngine),
            _ => throw new RgcException(ErrorCode.UnsupportedDatabaseEngine,
                SensitiveString.From($"Unknown database engine id: {engineName.JdbcString}. Run 'list-engines' command to see available database engines."))
        };
        if (engine is IDisposable dependency)
        {
            _toDispose.Add(dependency);
        }

        return engine;
    }

    /// <summary>
    /// Gets a human readable list of the supported engines.
    /// </summary>
    public IEnumerable<EngineName> SupportedEngines()
    {
        // Six ids are always returned; "snowflake" is added only while the Snowflake feature flag
        // is on, giving seven.
        var supportedEngines = new List<EngineName> {
            new("postgresql"), new("sqlite"),
            new("sqlserver"), new("oracle"),
            new("mysql"), new("mariadb")
        };
        if (_featureFlags.Snowflake)
        {
            supportedEngines.Add(new EngineName("snowflake"));
        }

        return supportedEngines;
    }

    /// <summary>
    /// The delegate is called once, and that single DbSpecifics both feeds the runner and supplies
    /// the data populator, filename mapper and model migrator, so every part of the engine comes
    /// from the same instance.
    /// </summary>
    private ICompareEngine CreateGarvoRiaEngine(IRgcLogger logger, IRgcFeatureFlags featureFlags, Func<IRgcLogger, IRgcFeatureFlags, IDatabaseAdapterFactory?, DbSpecifics> getDbSpecifics)
    {
        var dbSpecifics = getDbSpecifics(logger, featureFlags, _customDatabaseAdapterFactory);

        return new GarvoRiaEngine(new RgcRunner(logger, dbSpecifics, featureFlags),
            dbSpecifics.FurDataPopulator,
            dbSpecifics.ObjectToFilenameMapper,
            dbSpecifics.DatabaseModelMigrator);
    }

    /// <summary>
    /// Builds the same parts as CreateGarvoRiaEngine but wraps them in GarvoRiaEngine2 so callers
    /// get the ICompareEngine2 interface.
    /// </summary>
    private ICompareEngine2 CreateGarvoRiaEngine2(IRgcLogger logger, IRgcFeatureFlags featureFlags, Func<IRgcLogger, IRgcFeatureFlags, IDatabaseAdapterFactory?, DbSpecifics> getDbSpecifics)
    {
        var dbSpecifics = getDbSpecifics(logger, featureFlags, _customDatabaseAdapterFactory);

        return new GarvoRiaEngine2(new RgcRunner(logger, dbSpecifics, featureFlags),
            dbSpecifics.FurDataPopulator,
            dbSpecifics.ObjectToFilenameMapper,
            dbSpecifics.DatabaseModelMigrator);
    }
}

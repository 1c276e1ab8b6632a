/*
 * Brings a database model up to the current model version. It reads the stored version property,
 * rejects newer models, applies each applicable migration in order and stamps the current version.
 * Models without the property are treated as the default version.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Error;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Model.Properties;
using ZalriLio.GarvoRia.EngineApi;

namespace ZalriLio.GarvoRia.Core.Model;

public class ModelMigrator : IDatabaseModelMigrator
{
    private const string ModelVersionPropertyName = "model-version";
    private readonly Version _currentModelVersion;
    private readonly Version _defaultModelVersion;
    private readonly IEnumerable<Migration> _migrations;
    
    public ModelMigrator(IEnumerable<Migration> migrations, Version currentModelVersion, Version defaultModelVersion)
    {
        _migrations = migrations;
        _currentModelVersion = currentModelVersion;
        _defaultModelVersion = defaultModelVersion;
    }
    
    public Database MigrateModel(Database database)
    {
        var currentModelVersion =
            database.DatabaseLevelProperties.GetValueOrDefault(ModelVersionPropertyName, VersionToProperty(_defaultModelVersion));
        
        var version = Version.Parse(currentModelVersion.AsString());

        if (version > _currentModelVersion)
        {
            throw new RgcException(ErrorCode.InvalidModelJson, SensitiveString.From($"Database model version {currentModelVersion} not supported by this version of GarvoRia - please upgrade."));
        }

        // Every migration whose VersionOfChange is above the stored version runs, in the order
        // given, and the list is not sorted here. For example, a model at 1.2 runs the migrations
        // for 1.3 and 2.0 but not the one for 1.2.
        foreach (var migration in _migrations.Where(m => version < m.VersionOfChange))
        {
            database = migration.Migrate(database);
        }

        // The version is written even when no migration ran, so the result always records the
        // current version.
        database = database with { DatabaseLevelProperties = database.DatabaseLevelProperties.With(ModelVersionPropertyName, VersionToProperty(_currentModelVersion)) };

        return database;
    }

    public static StringProperty VersionToProperty(Version? version)
    {
        return version!.ToString(2).AsProperty(); // Omits the patch version by passing a fieldCount of 2 (Major.Minor)
    }
}

/*
 * Brings a Database model up to a target model version by reading its stored version string,
 * running the applicable migrations in sequence, and stamping the target version on the result.
 */
namespace ZalriLio.GarvoRia.Model;

using Api.Model.Properties;

using DbSpecificInterfaces;

using DomainTypes.Model;

using Error;

using ZalriLio.GarvoRia.Model.Properties;

public class ModelMigrator : IDatabaseModelMigrator
{
    private readonly IEnumerable<Migration> _migrations;
    private readonly Version _currentModelVersion;
    private readonly Version _defaultModelVersion;

    private const string ModelVersionPropertyName = "model-version";

    public ModelMigrator(IEnumerable<Migration> migrations, Version currentModelVersion, Version defaultModelVersion)
    {
        _migrations = migrations;
        _currentModelVersion = currentModelVersion;
        _defaultModelVersion = defaultModelVersion;
    }

    public Database MigrateModel(Database database)
    {
        return MigrateModel(database, _currentModelVersion);
    }

    public Database MigrateModel(Database database, Version targetVersion)
    {
        // A model lacking the version property is treated as the default version supplied at
        // construction.
        var actualVersionProperty = database.DatabaseLevelProperties.GetValueOrDefault(ModelVersionPropertyName, VersionToProperty(_defaultModelVersion));
        var actualVersion = Version.Parse(actualVersionProperty.AsString());

        if (actualVersion > targetVersion)
        {
            throw new RgcException(ErrorCode.InputTooNew, SensitiveString.From($"Database model version {actualVersionProperty} not supported by this version of GarvoRia - please upgrade."));
        }

        // Keeps migrations newer than the stored version and no newer than the target, run in the
        // order the sequence yields them: with stored 1.2, target 1.4 and changes at 1.1, 1.3, 1.4
        // and 1.5, only 1.3 and 1.4 run.
        var migrationsToRun = _migrations
            .Where(m => actualVersion < m.VersionOfChange)
            .Where(m => m.VersionOfChange <= targetVersion);

        foreach (var migration in migrationsToRun)
        {
            database = migration.Migrate(database);
        }

        // The version property is written even when no migration ran.
        return database with
        {
            DatabaseLevelProperties = database.DatabaseLevelProperties.With(ModelVersionPropertyName, VersionToProperty(targetVersion)),
        };
    }

    public static StringProperty VersionToProperty(Version version)
    {
        return version.ToString(2).AsProperty();
    }
}

/*
 * Decorates another serializer so that every model it loads, from a file or a folder, passes
 * through the migrator before being returned, while saves are forwarded unchanged.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter;

/// <summary>
/// Intercepting DatabaseSerializer that applies migrations to loaded or saved models
/// </summary>
public class MigratingDatabaseSerializer : IDatabaseSerializer
{
    private IDatabaseSerializer underlying;
    private IDatabaseModelMigrator migrator;

    public MigratingDatabaseSerializer(IDatabaseSerializer underlying, IDatabaseModelMigrator migrator)
    {
        this.underlying = underlying;
        this.migrator = migrator;
    }

    public Database DatabaseFromFile(FileContents file)
    {
        var model = underlying.DatabaseFromFile(file);
        // Migration runs after the underlying format has been parsed, so the migrator always
        // receives an in-memory Database whether the source was JSON or RGMF.
        return migrator.MigrateModel(model);
    }

    public Database DatabaseFromFolder(ExistingFolderPath folder, IRgcProgressReporter progress)
    {
        var model = underlying.DatabaseFromFolder(folder, progress);
        return migrator.MigrateModel(model);
    }

    public FileContents DatabaseToFile(Database database, GenericOptions serializerOptions)
    {
        // Writes are not migrated; the model is serialized exactly as given.
        return underlying.DatabaseToFile(database, serializerOptions);
    }

    public ScriptCollection DatabaseToFolder(Database database, SerializationOptions serializerOptions, IRgcProgressReporter progress)
    {
        return underlying.DatabaseToFolder(database, serializerOptions, progress);
    }
}

using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Migrates Database models from older versions to newer ones...
/// </summary>
public class NullDatabaseModelMigrator : IDatabaseModelMigrator
{
    /// <summary>
    /// Returns the same model unchanged, so no version step is applied.
    /// </summary>
    public Database MigrateModel(Database database) => database;
}

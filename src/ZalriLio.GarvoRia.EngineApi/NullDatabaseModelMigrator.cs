/*
 * Migrator that performs no migration, handing back the very model instance it receives.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public class NullDatabaseModelMigrator : IDatabaseModelMigrator
{
    public Database MigrateModel(Database database)
    {
        return database;
    }
}

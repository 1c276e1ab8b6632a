/*
 * Takes a database model and returns a migrated model in its place.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IDatabaseModelMigrator
{
    Database MigrateModel(Database database);
}

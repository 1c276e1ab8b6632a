/*
 * Turns a database model into an updated model. The null implementation returns the model
 * unchanged.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabaseModelMigrator
{
    Database MigrateModel(Database database);
}

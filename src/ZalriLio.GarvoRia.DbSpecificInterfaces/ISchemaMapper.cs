/*
 * Applies schema mappings to a database model, with separate methods for source models and target
 * models.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface ISchemaMapper
{
    Database MapSource(Database database, SchemaMappings mappings);
    Database MapTarget(Database database, SchemaMappings mappings);
}

/*
 * Applies no schema mapping: both source and target databases are returned as given, ignoring the
 * mappings.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class NullSchemaMapper : ISchemaMapper
{
    public Database MapSource(Database database, SchemaMappings mappings) => database;
    public Database MapTarget(Database database, SchemaMappings mappings) => database;
}

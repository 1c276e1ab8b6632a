/*
 * Returns the source and target databases unchanged and ignores the schema mappings, so Postgres
 * comparisons run with no schema remapping.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Postgres.Comparison;

public class PostgresSchemaMapper : ISchemaMapper
{
    public Database MapSource(Database database, SchemaMappings mappings)
    {
        return database;
    }

    public Database MapTarget(Database database, SchemaMappings mappings)
    {
        return database;
    }
}

/*
 * Wraps a database object as a schema, exposing its full name as the reference, and builds new
 * schema objects from a name.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Snowflake.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.Snowflake;

public class Schema
{
    private DatabaseObject underlyingSchema;

    public ObjectReference Reference => underlyingSchema.FullName;

    public Schema(DatabaseObject underlying)
    {
        underlyingSchema = underlying;
    }

    /// <summary>
    /// Build returns a plain DatabaseObject of the schema type, not a Schema wrapper.
    /// </summary>
    public static DatabaseObject Build(string name)
    {
        return GarvoRia.Model.Build.DbObject(SnowflakeObjectTypes.OTSchema, new ObjectName(name));
    }
}

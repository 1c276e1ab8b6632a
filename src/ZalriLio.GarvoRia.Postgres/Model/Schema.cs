/*
 * Wraps a schema DatabaseObject to expose its reference, and builds a new schema object from a
 * name under the "schema" object type.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.Postgres.Model;
public class Schema
{
    private readonly DatabaseObject _underlying;

    public Schema(DatabaseObject underlying) => _underlying = underlying;

    public ObjectReference Reference => _underlying.FullName;

    public static DatabaseObject Build(string name) => GarvoRia.Model.Build.DbObject("schema", name);
}

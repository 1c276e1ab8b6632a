/*
 * Presents an installed extension, stored as a one-part name with its version and the schema it
 * lives in. The schema is saved as an escaped name string and parsed back by AsObjectName, so the
 * escaping and the parsing must match.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Extension
{
    private readonly DatabaseObject underlying;

    public Extension(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectReference Reference => underlying.FullName;

    public ObjectName Name => underlying.FullName.Single();

    public ObjectName Schema => underlying[(PropertyName)"schema"].AsObjectName();

    public string Version => underlying[(PropertyName)"version"].AsString();

    public static DatabaseObject Build(
        string name,
        string schema,
        string version)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTExtension, new ObjectName(new[] { name })).
            WithProperty((PropertyName)"version", version.AsProperty()).
            WithProperty((PropertyName)"schema", new ObjectName(new[] { schema }).ToEscapedString().AsProperty());
    }
}

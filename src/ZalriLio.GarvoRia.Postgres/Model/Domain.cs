/*
 * Presents a domain, a named type over a base type, and builds one. The base type is stored as a
 * formatted string under "type", the collation only when it is given, and owner and privileges
 * through the same helpers that CompositeType and Enum use.
 */
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Domain
{
    private readonly DatabaseObject underlying;

    public Domain(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectReference Reference => underlying.FullName;

    public ObjectName Name => underlying.FullName.Single();

    public string FormattedType => underlying[(PropertyName)"type"].AsString();

    public string? FormattedCollation => underlying.Properties.GetValueOrDefault((PropertyName)"collation")?.AsString();

    public Privilege[] Privileges => underlying.GetPrivileges();

    public string? FormattedOwner => underlying.GetFormattedOwner();

    public static DatabaseObject Build(
        string @namespace,
        string name,
        string baseTypename,
        string? collation,
        PrivilegeFromCatalog[] privileges,
        string? owner)
    {
        // The owner and privileges written here are read back by GetFormattedOwner and
        // GetPrivileges in the properties above.
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTDomain, new ObjectName(new[] { @namespace, name })).
            WithProperty((PropertyName)"type", baseTypename.AsProperty()).
            WithPropertyIfNotNull((PropertyName)"collation", collation?.AsProperty()).
            WithFormattedOwner(owner).
            WithPrivileges(privileges);
    }
}

/*
 * Presents an enum type with its label list, owner and privileges, and builds one from catalog
 * values; the labels are stored as a string array under "values".
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Enum
{
    private readonly DatabaseObject underlying;

    public Enum(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectName Name => underlying.FullName.Single();

    /// <summary>
    /// Build always writes "values", so this read is required rather than optional.
    /// </summary>
    public IReadOnlyCollection<string> Values => underlying[(PropertyName)"values"].AsStringArray();

    /// <summary>
    /// Privileges and owner are read straight from the "privileges" and "owner" properties and give
    /// null when they are missing. Build writes them through WithPrivileges and WithFormattedOwner,
    /// so both sides must agree on those names.
    /// </summary>
    public Privilege[]? Privileges => underlying.Properties.TryGetValue((PropertyName)"privileges", out var p) ? Privilege.PrivilegesFromProperty(p).ToArray() : null;
    public string? FormattedOwner => underlying.Properties.TryGetValue((PropertyName)"owner", out var p) ? p.AsString() : null;

    public static DatabaseObject Build(
        string @namespace,
        string name,
        string[] values,
        PrivilegeFromCatalog[] privileges,
        string? owner)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTEnum, new ObjectName(new[] { @namespace, name })).
            WithProperty((PropertyName)"values", values.AsProperty()).
            WithFormattedOwner(owner).
            WithPrivileges(privileges);
    }
}

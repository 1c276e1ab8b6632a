/*
 * Presents a composite type with its nested field objects, owner and privileges, and builds one
 * from catalog values. Fields are stored as a collection property of child objects, and Fields
 * wraps each one back as a CompositeTypeField view.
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

public class CompositeType
{
    private readonly DatabaseObject underlying;

    public CompositeType(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    /// <summary>
    /// Build always sets "fields", even to an empty array, so objects made there have the property
    /// that this indexer read requires; a fresh array of wrappers is made on every access.
    /// </summary>
    public CompositeTypeField[] Fields => underlying[(PropertyName)"fields"].
        AsDatabaseObjectList().
        Select(x => new CompositeTypeField(x)).
        ToArray();

    public ObjectName Name => underlying.FullName.Last();

    public string? FormattedOwner => underlying.GetFormattedOwner();

    public IEnumerable<Privilege> Privileges => underlying.GetPrivileges();

    public static DatabaseObject Build(
        string @namespace,
        string name,
        string? owner,
        DatabaseObject[] fields,
        IEnumerable<PrivilegeFromCatalog> privileges)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTCompositeType, new ObjectName(new[] { @namespace, name })).
            WithCollection((PropertyName)"fields", fields).
            WithFormattedOwner(owner).
            WithPrivileges(privileges);
    }
}

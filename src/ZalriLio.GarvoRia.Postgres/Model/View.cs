/*
 * Presents a generic database object for a view or materialized view as typed properties, and
 * Build creates that object from catalog values. Its columns are nested objects that Columns wraps
 * as ViewColumn, and owner and privileges go through shared helpers.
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

/// <summary>
/// Presentation of the database schema as Model objects ready for comparison.
/// </summary>
public class View
{
    [Structural(IsKey.AsKey)]
    public ObjectReference Reference => _underlying.FullName;

    private DatabaseObject _underlying;

    public View(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    public ObjectName Name => _underlying.FullName.Single();
    /// <summary>
    /// A new ViewColumn array is built on every read, so repeated calls return distinct wrappers.
    /// </summary>
    public ViewColumn[] Columns => _underlying["columns"].AsDatabaseObjectList().Select(x => new ViewColumn(x))!.ToArray();
    public string Text => _underlying["text"].AsString();
    public string[]? Options => _underlying.Properties.GetValueOrDefault("options")?.AsStringArray().ToArray();
    public string? Kind => _underlying.Properties.GetValueOrDefault("kind")?.AsString();
    /// <summary>
    /// Build ties the kind property to isMaterialized with the text MATERIALIZED. When no kind is
    /// stored, Kind is null and this yields false.
    /// </summary>
    public bool IsMaterialized => Kind?.Contains("MATERIALIZED") ?? false;
    public string FormattedOwner => _underlying.GetFormattedOwner();
    public IEnumerable<Privilege> Privileges => _underlying.GetPrivileges();

    public static DatabaseObject Build(string @namespace, string name, string definition, string[]? viewOptions,
        bool isMaterialized, DatabaseObject[] viewColumns, string owner, PrivilegeFromCatalog[] privileges)
    {
        // The definition is trimmed before storing, so surrounding whitespace in the catalog text
        // never reaches Text.
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTView, new ObjectName(@namespace, name))
            .WithCollection("columns", viewColumns)
            .WithProperty("text", definition.Trim().AsProperty())
            .WithOptionalProperty("kind", isMaterialized, "MATERIALIZED".AsProperty())
            .WithPropertyIfNotNull("options", viewOptions?.AsProperty())
            .WithPrivileges(privileges)
            .WithFormattedOwner(owner);
    }
}

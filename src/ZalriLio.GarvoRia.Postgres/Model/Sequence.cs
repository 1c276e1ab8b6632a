/*
 * Wraps a sequence's DatabaseObject and reads its settings back as strings. Build writes the same
 * property keys that the getters read, so the reader and the builder must keep their keys in step.
 * Build turns each numeric setting into text and stores the owning column as one escaped
 * three-part name. OwnedBy splits that name back into a table reference with a column sub-object.
 */
using System;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Sequence
{
    private readonly DatabaseObject underlying;

    public Sequence(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }
    
    /// <summary>
    /// Every getter reads from the wrapped object on each access, so nothing here is cached or
    /// copied.
    /// </summary>
    public ObjectReference Reference => underlying.FullName;

    /// <summary>
    /// Single() requires the full name to hold exactly one element, and throws otherwise.
    /// </summary>
    public ObjectName Name => underlying.FullName.Single();

    /// <summary>
    /// These are the strings Build stored, such as "1" for an increment of 1, or "CYCLE" / "NO
    /// CYCLE" for Cycle.
    /// </summary>
    public string Type => underlying["type"].AsString();
    public string Increment => underlying["increment"].AsString();
    public string MinValue => underlying["minValue"].AsString();
    public string MaxValue => underlying["maxValue"].AsString();
    public string Start => underlying["start"].AsString();
    public string Cache => underlying["cache"].AsString();
    public string Cycle => underlying["cycle"].AsString();

    public ObjectReference? OwnedBy
    {
        get {
            // When ownedBy is present, every part but the last names the table and the last part
            // names the column. For example, parts [public, orders, id] give table public.orders
            // with column id.
            if (!underlying.Properties.TryGetValue("ownedBy", out var ownedBy)) return null;
            var ownedByName = ownedBy.AsObjectName();
            return new ObjectReference(PostgresObjectTypes.OTTable, ownedByName.Parts.SkipLast(1).ToArray())
                .SubObject(PostgresObjectTypes.OTColumn, ownedByName.Parts.Last());
        }
    }

    public string? FormattedOwner => underlying.GetFormattedOwner();

    public Privilege[] Privileges => underlying.GetPrivileges();

    public static DatabaseObject Build(
        string @namespace, string name, string? type,
        long increment, long minValue, long maxValue, long start, long cache, bool cycle,
        string? ownedByTableNamespace, string? ownedByTableName, string? ownedByColumn,
        string? owner, PrivilegeFromCatalog[] privileges
    )
    {
        // Settings are stored as text, not numbers, and cycle becomes the keyword "CYCLE" or "NO
        // CYCLE".
        var sequence = ZalriLio.GarvoRia.Model.Build.DbObject(
                PostgresObjectTypes.OTSequence,
                new ObjectName([@namespace, name])
            )
            .WithProperty("type", type.AsProperty())
            .WithProperty("increment", increment.ToString().AsProperty())
            .WithProperty("minValue", minValue.ToString().AsProperty())
            .WithProperty("maxValue", maxValue.ToString().AsProperty())
            .WithProperty("start", start.ToString().AsProperty())
            .WithProperty("cache", cache.ToString().AsProperty())
            .WithProperty("cycle", (cycle ? "CYCLE" : "NO CYCLE").AsProperty())
            .WithFormattedOwner(owner)
            .WithPrivileges(privileges)
            ;
        // The owning table's namespace decides whether ownedBy is written at all. Once it is set,
        // a missing table name or column fails the assertion instead of writing a partial name.
        if (ownedByTableNamespace is not null)
        {
            // Assert everything else is non-null
            RgcAssertions.FailIf(
                ownedByTableName is null || ownedByColumn is null,
                SensitiveString.KnownSafe("Not all information available for sequence")
            );
            sequence = sequence.WithProperty(
                "ownedBy",
                new ObjectName([ownedByTableNamespace, ownedByTableName!, ownedByColumn!])
                    .ToEscapedString().AsProperty()
            );
        }
        return sequence;
    }
}

/*
 * Views one field of a composite type. Build gives the field only its own one-part name, and
 * CompositeName recovers the parent composite type by splitting the field's full reference at the
 * composite-type and field levels.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class CompositeTypeField
{
    private readonly DatabaseObject underlying;

    public CompositeTypeField(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectName Name => underlying.FullName.Last();

    public ObjectReference Reference => underlying.FullName;

    /// <summary>
    /// Item1 of the split is the composite-type side of the reference; the field side is discarded.
    /// </summary>
    public ObjectName CompositeName => underlying.FullName.Split(PostgresObjectTypes.OTCompositeType, PostgresObjectTypes.OTField).Item1;

    /// <summary>
    /// Build always writes "type", so this is a required read, while collation is optional and
    /// reads as null when absent.
    /// </summary>
    public string FormattedType => underlying[(PropertyName)"type"].AsString();

    public string? FormattedCollation => underlying.Properties.GetValueOrDefault((PropertyName)"collation")?.AsString();

    public static DatabaseObject Build(string name, string formattedTypeName, string? collation)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTField, new ObjectName(new[] { name })).
            WithProperty((PropertyName)"type", formattedTypeName.AsProperty()).
            WithPropertyIfNotNull((PropertyName)"collation", collation?.AsProperty());
    }
}

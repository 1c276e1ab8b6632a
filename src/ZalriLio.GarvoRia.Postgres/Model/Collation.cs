/*
 * Wraps a generic database object as a collation view and builds such objects. Build stores each
 * optional setting under a named property only when it is given, and the read properties fetch
 * them back by the same names, returning null when absent. The property names must stay identical
 * on both sides.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Collation
{
    private readonly DatabaseObject underlying;

    public Collation(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectName Name => underlying.FullName.Single();

    public string? Provider => underlying.Properties.GetValueOrDefault((PropertyName)"provider")?.AsString();

    public string? LcCollate => underlying.Properties.GetValueOrDefault((PropertyName)"lc_collate")?.AsString();

    public string? LcCtype => underlying.Properties.GetValueOrDefault((PropertyName)"lc_ctype")?.AsString();

    public string? Locale => underlying.Properties.GetValueOrDefault((PropertyName)"locale")?.AsString();

    /// <summary>
    /// Deterministic is stored only when false, so a missing property, or any value other than
    /// "false", reads as true; for example, Build with deterministic true writes nothing and this
    /// returns true.
    /// </summary>
    public bool Deterministic => underlying.Properties.GetValueOrDefault((PropertyName)"deterministic")?.AsString() != "false";

    public static DatabaseObject Build(
        string @namespace,
        string name,
        string? provider,
        string? lcCollate,
        string? lcType,
        string? locale,
        bool deterministic)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTCollation, new ObjectName(new[] { @namespace, name }))
            .WithPropertyIfNotNull((PropertyName)"provider", provider?.AsProperty())
            .WithPropertyIfNotNull((PropertyName)"lc_collate", lcCollate?.AsProperty())
            .WithPropertyIfNotNull((PropertyName)"lc_ctype", lcType?.AsProperty())
            .WithPropertyIfNotNull((PropertyName)"locale", locale?.AsProperty())
            .WithOptionalProperty((PropertyName)"deterministic", deterministic is false, "false".AsProperty());
    }
}

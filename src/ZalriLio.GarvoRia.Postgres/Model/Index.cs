/*
 * Wraps a generic DatabaseObject as a Postgres index and builds such objects from catalog rows.
 * Build stores every value as a string property: the table as an escaped object name, and isUnique
 * as bool.ToString text. The getters read the same property names back and parse them, so "table",
 * "type", "columns", "isUnique", "definition" and "collation" must stay in step between Build,
 * ColumnAsProperty and the accessors.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Index(DatabaseObject underlying)
{
    private readonly DatabaseObject underlyingObject = underlying;

    public record Column(string Definition, string? FormattedCollation = null);
    
    public record ColumnFromCatalog(string Definition, string? Collation, string? CollationNamespace) {}
    
    public ObjectReference Reference => underlyingObject.FullName;
    /// <summary>
    /// Drops the first part of the single name in FullName. Single throws if FullName holds no
    /// names or more than one.
    /// </summary>
    public ObjectName Name => new(underlyingObject.FullName.Single().Parts.Skip(1).ToArray());
    public ObjectName Table => underlyingObject[(PropertyName)"table"].AsObjectName();
    public string Type => underlyingObject[(PropertyName)"type"].AsString();
    /// <summary>
    /// Each column reads back with a null collation when ColumnAsProperty left the collation out.
    /// </summary>
    public Column[] Columns =>
        underlyingObject[(PropertyName)"columns"]
            .AsArray()
            .Select(x => x.AsPropertyDictionary())
            .Select(x => new Column(x[(PropertyName)"definition"].AsString(), x.GetValueOrDefault((PropertyName)"collation")?.AsString()))
            .ToArray();
    /// <summary>
    /// Parses the "True" or "False" text that Build writes. Convert.ToBoolean throws
    /// FormatException on any other text.
    /// </summary>
    public bool IsUnique => Convert.ToBoolean(underlyingObject[(PropertyName)"isUnique"].AsString());

    public static DatabaseObject Build(
        string @namespace,
        string name,
        string tableName,
        IEnumerable<ColumnFromCatalog> columns,
        string type,
        bool isUnique
    ) =>
        ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTIndex, new(@namespace, name))
            .WithProperty((PropertyName)"table", new ObjectName(@namespace, tableName).ToEscapedString().AsProperty())
            .WithProperty((PropertyName)"type", type.AsProperty())
            .WithArray((PropertyName)"columns", columns.Select(ColumnAsProperty).ToArray())
            .WithProperty((PropertyName)"isUnique", isUnique.ToString().AsProperty());

    /// <summary>
    /// Packs one catalog column into a property bag. The definition is always stored. A collation
    /// is stored only when the catalog gives one and it is not the default. A collation name
    /// without a namespace is treated as an unhandled case and throws.
    /// </summary>
    private static Property ColumnAsProperty(ColumnFromCatalog column)
    {
        var props = new Dictionary<PropertyName, Property>()
        {
            { (PropertyName)"definition", column.Definition.AsProperty() }
        };

        if (column.Collation is not null)
        {
            if (column.CollationNamespace is null)
            {
                throw RgcAssertions.UnhandledException($"Namespace for collation {column.Collation} is null");
            }
            var collation = column is
            {
                CollationNamespace: not null, 
                Collation:not null
            } ? TypeModelUtils.StringifyType(column.CollationNamespace,column.Collation) : null;
            // Skips the quoted default collation, so those columns carry no collation property,
            // the same as columns with no collation at all.
            if (collation is not (null or "\"default\""))
            {
                props.Add((PropertyName)"collation", collation.AsProperty());
            }
        }

        return new PropertyBag(new PropertyDictionary(props));
    }
}

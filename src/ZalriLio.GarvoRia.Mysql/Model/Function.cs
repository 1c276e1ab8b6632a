/*
 * Wraps a MySQL function's DatabaseObject and reads its stored properties back as typed values.
 * Build works the other way, turning catalog values into a DatabaseObject. Build leaves out
 * optional attributes that hold their default: an empty comment, non-deterministic, "CONTAINS SQL"
 * data access and "DEFINER" security. Their accessors then return null. WithDifferentSchema reads
 * every property, puts the defaults back for absent ones and passes everything to Build with a
 * mapped schema and rewritten body text. The round trip therefore relies on those defaults
 * matching the ones Build omits.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Mysql.Lexing;

namespace ZalriLio.GarvoRia.Mysql.Model;

/// <summary>
/// Represents a MySQL function object
/// </summary>
public class Function
{
    private readonly DatabaseObject dbObject;

    /// <summary>
    /// Wrap a database object as a MySQL function
    /// </summary>
    public Function(DatabaseObject underlying)
    {
        dbObject = underlying;
    }

    /// <summary>Full reference of the function</summary>
    public ObjectReference Reference => dbObject.FullName;

    /// <summary>
    /// FullName must hold exactly one name. Its first part is the schema and its last part is the
    /// function name, as Build creates them with new ObjectName(schema, name).
    /// </summary>
    public ObjectName Name => dbObject.FullName.Single();

    public record Parameter(string Name, string Datatype)
    {
        public PropertyBag AsProperty =>
            new PropertyBag(new PropertyDictionary(new Dictionary<PropertyName, Property>
            {
                ["name"] = Name.AsProperty(), ["datatype"] = Datatype.AsProperty()
            }));

        public static Parameter FromProperty(IPropertyDictionary property) =>
            new(property["name"].AsString(), property["datatype"].AsString());
    };

    /// <summary>
    /// Each array element must be a dictionary with "name" and "datatype" entries. Parameter order
    /// is kept as stored.
    /// </summary>
    public Parameter[] Parameters => dbObject["parameters"].AsArray().Select(x => x.AsPropertyDictionary()).Select(Parameter.FromProperty).ToArray();

    public string ReturnType => dbObject["returnType"].AsString();
    /// <summary>
    /// Null when the function is not deterministic, because Build stores this property only for
    /// true.
    /// </summary>
    public string Deterministic => dbObject.Properties.GetValueOrDefault("deterministic")?.AsString();
    public string Text => dbObject["text"].AsString();
    public string DataAccess => dbObject.Properties.GetValueOrDefault("dataAccess")?.AsString();
    public string SecurityType => dbObject.Properties.GetValueOrDefault("securityType")?.AsString();
    public string Comment => dbObject.Properties.GetValueOrDefault("comment")?.AsString();

    /// <summary>
    /// These values mark the default or true states that Build checks when deciding whether to
    /// store optional properties.
    /// </summary>
    private const string IsDeterministicTruthValue = "DETERMINISTIC";
    private const string SecurityTypeDefaultValue = "DEFINER";
    private const string DataAccessDefaultValue = "CONTAINS SQL";

    /// <summary>Build from MySQL catalog info</summary>
    public static DatabaseObject Build(
        string schema,
        string name,
        string returnType,
        Parameter[] parameters,
        string text,
        string comment,
        bool isDeterministic,
        string dataAccess,
        string securityType
    )
    {
        var builder = ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTFunction, new ObjectName(schema, name))
            .WithProperty("returnType", returnType.AsProperty())
            .WithProperty("parameters", new PropertyArray(parameters.Select(x => x.AsProperty).ToArray()))
            .WithProperty("text", text.AsProperty());
            
        // A null or empty comment is simply not stored. WithDifferentSchema passes "" for an
        // absent comment, so the rebuilt object also leaves it out.
        if (!string.IsNullOrEmpty(comment))
            builder = builder.WithProperty("comment", comment.AsProperty());

        if (isDeterministic)
            builder = builder.WithProperty("deterministic", IsDeterministicTruthValue.AsProperty());

        // The comparison is exact. "READS SQL DATA" is stored, while "CONTAINS SQL" is omitted and
        // DataAccess then reads back as null.
        if (dataAccess != DataAccessDefaultValue) builder = builder.WithProperty("dataAccess", dataAccess.AsProperty());
        if (securityType != SecurityTypeDefaultValue)
            builder = builder.WithProperty("securityType", securityType.AsProperty());

        return builder;
    }

    /// <summary>Reconstruct this database function object with a different schema name</summary>
    public DatabaseObject WithDifferentSchema(SchemaNameMapper mapper)
    {
        // Only the schema part of the name goes through the mapper. The function name is kept, and
        // schema references inside the body are rewritten separately.
        return Build(
            mapper.MapNameFromSourceToTarget(Name.Parts.First()),
            Name.Parts.Last(),
            ReturnType,
            Parameters,
            TextManipulation.ReplaceSchemasInObjectText(Text, mapper),
            Comment ?? "",
            Deterministic == IsDeterministicTruthValue,
            DataAccess ?? DataAccessDefaultValue,
            SecurityType ?? SecurityTypeDefaultValue
        );
    }
}

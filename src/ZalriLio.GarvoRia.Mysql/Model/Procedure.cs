/*
 * Wraps a procedure DatabaseObject with typed reads of its properties, and builds such objects
 * from catalog values. Build is the only writer: it stores the parameters and the body text, and
 * it adds the comment, deterministic, data access and security type only when they differ from
 * their defaults. WithDifferentSchema reads every property back, turning absent ones into their
 * defaults again. It then maps the schema part of the name, rewrites schema names inside the body
 * text and calls Build, so the new object leaves out the same defaults.
 */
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
/// Represents a MySQL procedure object; stored like a function, without a return type and with a
/// mode for each parameter.
/// </summary>
public class Procedure
{
    private readonly DatabaseObject dbObject;

    public Procedure(DatabaseObject underlying)
    {
        dbObject = underlying;
    }

    public ObjectReference Reference => dbObject.FullName;

    /// <summary>
    /// Schema then procedure name.
    /// </summary>
    public ObjectName Name => dbObject.FullName.Single();

    /// <summary>
    /// Each parameter is stored as a property bag with the keys name, datatype and mode;
    /// FromProperty reads the same three keys back, so the key strings in both must match.
    /// </summary>
    public record Parameter(string Name, string Datatype, string Mode)
    {
        public PropertyBag AsProperty =>
            new PropertyBag(new PropertyDictionary(new Dictionary<PropertyName, Property>
            {
                ["name"] = Name.AsProperty(), ["datatype"] = Datatype.AsProperty(), ["mode"] = Mode.AsProperty()
            }));

        public static Parameter FromProperty(IPropertyDictionary property) =>
            new(property["name"].AsString(), property["datatype"].AsString(), property["mode"].AsString());
    };

    /// <summary>
    /// Parameters come back in stored order.
    /// </summary>
    public Parameter[] Parameters => dbObject["parameters"].AsArray().Select(x => x.AsPropertyDictionary()).Select(Parameter.FromProperty).ToArray();

    /// <summary>
    /// Holds "DETERMINISTIC" or null, since Build stores nothing for a false flag;
    /// WithDifferentSchema turns null back into false.
    /// </summary>
    public string Deterministic => dbObject.Properties.GetValueOrDefault("deterministic")?.AsString();
    public string Text => dbObject["text"].AsString();
    /// <summary>
    /// Null when Build left out the default value; WithDifferentSchema puts the default back before
    /// rebuilding.
    /// </summary>
    public string DataAccess => dbObject.Properties.GetValueOrDefault("dataAccess")?.AsString();
    public string SecurityType => dbObject.Properties.GetValueOrDefault("securityType")?.AsString();
    public string Comment => dbObject.Properties.GetValueOrDefault("comment")?.AsString();

    /// <summary>
    /// Build compares against these values and WithDifferentSchema restores them, so a change here
    /// alters which properties a round trip stores.
    /// </summary>
    private const string IsDeterministicTruthValue = "DETERMINISTIC";
    private const string SecurityTypeDefaultValue = "DEFINER";
    private const string DataAccessDefaultValue = "CONTAINS SQL";

    /// <summary>
    /// As for functions, an empty comment, a false deterministic flag and the default data access
    /// and security type are not stored.
    /// </summary>
    public static DatabaseObject Build(
        string schema,
        string name,
        Parameter[] parameters,
        string text,
        bool isDeterministic,
        string dataAccess,
        string securityType,
        string comment
    )
    {
        var builder = ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTProcedure, new ObjectName(schema, name))
            .WithProperty("parameters", new PropertyArray(parameters.Select(x => x.AsProperty).ToArray()))
            .WithProperty("text", text.AsProperty());

        if (!string.IsNullOrEmpty(comment))
            builder = builder.WithProperty("comment", comment.AsProperty());
        if (isDeterministic)
            builder = builder.WithProperty("deterministic", IsDeterministicTruthValue.AsProperty());
        // The comparison is exact and case-sensitive. "READS SQL DATA" is stored, while "CONTAINS
        // SQL" is not.
        if (dataAccess != DataAccessDefaultValue) builder = builder.WithProperty("dataAccess", dataAccess.AsProperty());
        if (securityType != SecurityTypeDefaultValue)
            builder = builder.WithProperty("securityType", securityType.AsProperty());

        return builder;
    }

    /// <summary>Reconstruct this procedure with a different schema name</summary>
    public DatabaseObject WithDifferentSchema(SchemaNameMapper mapper)
    {
        // Parameters and the three flags pass through unchanged; only the schema part of the name
        // and the schema names inside the text are mapped. For example, (sales, p1) under a mapper
        // from sales to sales_test becomes (sales_test, p1).
        return Build(
            mapper.MapNameFromSourceToTarget(Name.Parts.First()),
            Name.Parts.Last(),
            Parameters,
            TextManipulation.ReplaceSchemasInObjectText(Text, mapper),
            Deterministic == IsDeterministicTruthValue,
            DataAccess ?? DataAccessDefaultValue,
            SecurityType ?? SecurityTypeDefaultValue,
            Comment ?? ""
        );
    }
}

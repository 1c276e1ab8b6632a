/*
 * Wraps a procedure DatabaseObject with typed accessors, and builds such objects from catalog
 * data. Build names the object from the namespace, the name and the parsed types of its non-OUT
 * arguments. It also stores the text, the full argument list, the language, and an optional owner
 * and privileges as properties. The Arguments accessor reads back exactly the bags that
 * MakeArgument writes.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;
public class Procedure
{
    public Procedure(DatabaseObject underlying) => _underlying = underlying;

    public ObjectReference Reference => _underlying.FullName;

    /// <summary>
    /// SplitFunctionName returns the name and the argument part; only Item1, the name, is kept.
    /// </summary>
    public ObjectName Name => PostgresFunctionNameManipulation.SplitFunctionName(_underlying.FullName)
        .Item1;

    public string Language => _underlying[new("language")].AsString();

    public string Text => _underlying[new("text")].AsString();

    /// <summary>
    /// A bag without "default" gives a null Default, through GetValueOrDefault and the ?. operator.
    /// </summary>
    public Argument[] Arguments => _underlying[new("arguments")].AsArray()
        .Select(x => x.AsPropertyDictionary())
        .Select(x => new Argument(x[new("mode")].AsString(), x[new("name")].AsObjectName(), x[new("type")].AsString(), x.GetValueOrDefault(new("default"))?.AsString()))
        .ToArray();

    public record Argument(string Mode, ObjectName Name, string FormattedType, string? Default);

    private readonly DatabaseObject _underlying;

    public static DatabaseObject Build(string? @namespace, string name, Function.ArgumentFromCatalog[] arguments, string text, string language, string? owner, PrivilegeFromCatalog[]? privileges)
    {
        // OUT arguments are left out of the identity. For example, (IN a int, OUT b text) gives a
        // name built from int alone.
        var functionName = PostgresFunctionNameManipulation.AssembleFunctionName(@namespace, name, arguments.Where(x => x.Mode != "OUT").Select(x => PostgresTypeNameParser.Parse(x.FormattedTypeName)).ToArray());
        // A null owner gives a null property through ?., and null privileges give a null array.
        return GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTProcedure, functionName)
            .WithProperty(new PropertyName("text"), text.AsProperty())
            .WithProperty(new PropertyName("arguments"), MakeArguments(arguments))
            .WithProperty(new PropertyName("language"), language.AsProperty())
            .WithPropertyIfNotNull(new PropertyName("owner"), owner?.AsProperty())
            .WithArrayIfNotNull(new PropertyName("privileges"), privileges?.Select(x => x.AsPropertyBag()).ToArray());
    }

    /// <summary>
    /// Unlike the name, the stored list keeps every argument, OUT ones included, in catalog order.
    /// </summary>
    private static PropertyArray MakeArguments(Function.ArgumentFromCatalog[] args) => new(args.Select(MakeArgument).ToArray());

    private static PropertyBag MakeArgument(Function.ArgumentFromCatalog arg)
    {
        var properties = new Dictionary<PropertyName, Api.Model.Properties.Property>
        {
            { new PropertyName("name"), arg.Name.AsProperty() },
            { new PropertyName("type"), arg.FormattedTypeName.AsProperty() },
            { new PropertyName("mode"), arg.Mode.AsProperty() }
        };
        // "default" is written only when present, so readers must treat it as optional, as
        // Arguments does.
        if (arg.Default is not null)
        {
            properties.Add(new PropertyName("default"), arg.Default.AsProperty());
        }
        return new PropertyBag(new PropertyDictionary(properties));
    }

    public Privilege[] Privileges => _underlying.GetPrivileges();
    public string? FormattedOwner => _underlying.GetFormattedOwner();
}

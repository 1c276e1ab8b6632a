/*
 * Wraps a DatabaseObject that models a Postgres aggregate and reads its name, transition function
 * and state type back out of it. The static Build method creates such an object. It stores the
 * aggregate under a name that includes its argument list and writes the "transitionFunction" and
 * "stateType" properties that SFunc and SType later read.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Aggregate
{
    private DatabaseObject _innerObject;

    public Aggregate(DatabaseObject underlying)
    {
        _innerObject = underlying;
    }

    public ObjectReference Reference => _innerObject.FullName;

    /// <summary>
    /// The single name part carries the argument list that Build appends, so two overloads of one
    /// aggregate get distinct names.
    /// </summary>
    public ObjectName NameIncludingArguments => _innerObject.FullName.Single();

    public ObjectName SFunc => _innerObject["transitionFunction"].AsObjectName();

    public ObjectName SType => _innerObject["stateType"].AsObjectName();

    public static DatabaseObject Build(string name, string[] argTypeNames, string aggregateNamespace,
        string transitionFunctionNamespace, string transitionFunctionName,
        string stateTypeNamespace, string stateTypeName)
    {
        // Argument types are joined with commas; an empty array gives an empty argument list. For
        // example, name "sum" with ["int4"] gives "sum(int4)".
        var nameIncludingArgs = $"{name}({string.Join(",", argTypeNames)})";

        var aggregateName = new ObjectName(aggregateNamespace, nameIncludingArgs);

        // The global:: path is needed because inside this class the bare name Build means this
        // method. The property keys must match the ones SFunc and SType look up.
        return global::ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTAggregate, aggregateName)
            .WithProperty("transitionFunction", TypeModelUtils.StringifyType(transitionFunctionNamespace, transitionFunctionName).AsProperty())
            .WithProperty("stateType", TypeModelUtils.StringifyType(stateTypeNamespace, stateTypeName).AsProperty());
    }
}

/*
 * Rebuilds a DatabaseDifference tree bottom-up, returning new difference nodes built from visited
 * children while keeping each node's DifferenceType and, for objects, its source and target
 * references. A subclass overrides one overload to replace or alter one kind of node, and every
 * container above it is rebuilt around the result. String and data differences are leaves returned
 * unchanged by default, and unknown difference types throw.
 */
namespace ZalriLio.GarvoRia.Model;

using Api;
using Api.Model.Properties;

using System.Linq;

using ZalriLio.GarvoRia.Error;

public abstract class DifferenceVisitor
{
    protected virtual DatabaseDifference Visit(DatabaseDifference input)
    {
        return new DatabaseDifference(input.DifferenceType, Visit(input.EngineName), Visit(input.Objects), Visit(input.DatabaseLevelProperties));
    }

    protected virtual DatabaseObjectListPropertyDifference Visit(DatabaseObjectListPropertyDifference input)
    {
        return new DatabaseObjectListPropertyDifference(input.DifferenceType, input.Objects.Select(Visit).ToArray());
    }

    protected virtual DatabaseObjectPropertyDifference Visit(DatabaseObjectPropertyDifference input)
    {
        return new DatabaseObjectPropertyDifference(input.DifferenceType, input.SourceReference, input.TargetReference, Visit(input.Properties));
    }

    /// <summary>
    /// Returning the name alongside the difference lets an override rename a property, not only
    /// change its value.
    /// </summary>
    protected virtual (PropertyName, PropertyDifferenceBase) Visit(PropertyName name, PropertyDifferenceBase property)
    {
        return (name, Visit(property));
    }

    protected virtual PropertyDifferenceBase Visit(PropertyDifferenceBase input)
    {
        return input switch
        {
            DatabaseObjectListPropertyDifference objectList => Visit(objectList),
            DatabaseObjectPropertyDifference databaseObjectPropertyDifference => Visit(databaseObjectPropertyDifference),
            DataPropertyDifference dataPropertyDifference => Visit(dataPropertyDifference),
            PropertyArrayDifference propertyArrayDifference => Visit(propertyArrayDifference),
            PropertyBagDifference objectBagDiff => Visit(objectBagDiff),
            StringPropertyDifference stringDiff => Visit(stringDiff),
            _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"Unknown object difference type {input.GetType()}"))
        };
    }

    protected virtual DataPropertyDifference Visit(DataPropertyDifference input)
    {
        return input;
    }

    protected virtual PropertyArrayDifference Visit(PropertyArrayDifference input)
    {
        // ToArray runs the Select at once, so the nested visits happen before this node is built.
        return new PropertyArrayDifference(input.DifferenceType, input.Members.Select(Visit).ToArray());
    }

    protected virtual PropertyBagDifference Visit(PropertyBagDifference input)
    {
        return new PropertyBagDifference(input.DifferenceType, Visit(input.Properties));
    }

    protected virtual Dictionary<PropertyName, PropertyDifferenceBase> Visit(Dictionary<PropertyName, PropertyDifferenceBase> input)
    {
        // Each entry is routed through the name-and-difference overload; if overrides map two
        // entries to the same name, ToDictionary throws on the duplicate key.
        return input.Select(kvp => Visit(kvp.Key, kvp.Value)).ToDictionary(kvp => kvp.Item1, kvp => kvp.Item2);
    }

    protected virtual StringPropertyDifference Visit(StringPropertyDifference input)
    {
        return input;
    }
}

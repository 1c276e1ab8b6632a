/*
 * Rebuilds the source-side or target-side database object from a tree of property differences by
 * walking the tree recursively. The source walk drops entries marked TargetOnly, and the target
 * walk drops entries marked SourceOnly. String differences give the value on the chosen side.
 * Nested objects, object lists, property bags and property arrays are rebuilt by recursing into
 * their parts. The two walks mirror each other line for line, differing only in the side they read
 * and the difference type they exclude.
 */
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Error;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model.Comparison;

public static class DifferenceExtensions
{
    /// <summary>
    /// Returns null when the difference has no source reference. Otherwise every property not
    /// marked TargetOnly is kept under its key and converted by ReconstructSourceProperty.
    /// </summary>
    public static DatabaseObject? ReconstructSourceObject(this DatabaseObjectPropertyDifference objectDifference)
    {
        var name = objectDifference.SourceReference;
        if (name == null)
        {
            return null;
        }

        return new DatabaseObject(name,
            new PropertyDictionary(
                objectDifference.Properties
                    .Where(x => x.Value.DifferenceType != DifferenceType.TargetOnly)
                    .ToDictionary(p => p.Key, p => ReconstructSourceProperty(p.Value))));
    }

    /// <summary>
    /// Picks the rebuild rule from the concrete difference type. In an object list, items whose
    /// rebuild returns null are dropped. For example, a list holding A (with a source reference)
    /// and B (with only a target reference) comes back holding A alone. Bag entries and array
    /// members marked TargetOnly are skipped. Any other difference type throws RgcException.
    /// </summary>
    private static Property ReconstructSourceProperty(PropertyDifferenceBase objectDifference)
    {
        return objectDifference switch
        {
            StringPropertyDifference spd => spd.ValueInSource,
            DatabaseObjectListPropertyDifference spd => new DatabaseObjectListProperty(
                new DatabaseObjectList(spd.Objects
                    .Select(ReconstructSourceObject)
                    .Where(c => c != null)
                    .Select(c => c!)
                    .ToArray())),
            DatabaseObjectPropertyDifference spd => new DatabaseObjectProperty(spd.ReconstructSourceObject()!),
            PropertyBagDifference spd => new PropertyBag(
                new PropertyDictionary(spd.Properties
                    .Where(property => property.Value.DifferenceType != DifferenceType.TargetOnly)
                    .ToDictionary(property => property.Key,
                    property => ReconstructSourceProperty(property.Value)))),
            PropertyArrayDifference spd => new PropertyArray(spd.Members.Where(x => x.DifferenceType != DifferenceType.TargetOnly)
                .Select(ReconstructSourceProperty).ToArray())
            ,
            _ => throw new RgcException(ErrorCode.NotSet, SensitiveString.From($"Unknown object different type {objectDifference.GetType()}"))
        };
    }

    /// <summary>
    /// Mirrors ReconstructSourceObject. It returns null when the difference has no target
    /// reference, and it excludes properties marked SourceOnly instead of TargetOnly.
    /// </summary>
    public static DatabaseObject? ReconstructTargetObject(this DatabaseObjectPropertyDifference objectDifference)
    {
        var name = objectDifference.TargetReference;
        if (name == null)
        {
            return null;
        }

        return new DatabaseObject(name,
            new PropertyDictionary(
                objectDifference.Properties
                    .Where(x => x.Value.DifferenceType != DifferenceType.SourceOnly)
                    .ToDictionary(p => p.Key, p => ReconstructTargetProperty(p.Value))));
    }

    /// <summary>
    /// Mirrors ReconstructSourceProperty on the target side. Objects without a target reference are
    /// filtered out of lists, and bag entries and array members marked SourceOnly are skipped.
    /// </summary>
    private static Property ReconstructTargetProperty(PropertyDifferenceBase objectDifference)
    {
        return objectDifference switch
        {
            StringPropertyDifference spd => spd.ValueInTarget,
            DatabaseObjectListPropertyDifference spd => new DatabaseObjectListProperty(
                new DatabaseObjectList(spd.Objects
                    .Select(ReconstructTargetObject)
                    .Where(c => c != null)
                    .Select(c => c!)
                    .ToArray())),
            DatabaseObjectPropertyDifference spd => new DatabaseObjectProperty(spd.ReconstructTargetObject()!),
            PropertyBagDifference spd => new PropertyBag(
                new PropertyDictionary(spd.Properties
                    .Where(property => property.Value.DifferenceType != DifferenceType.SourceOnly)
                    .ToDictionary(property => property.Key,
                    property => ReconstructTargetProperty(property.Value)))),
            PropertyArrayDifference spd => new PropertyArray(spd.Members.Where(x => x.DifferenceType != DifferenceType.SourceOnly)
                .Select(ReconstructTargetProperty).ToArray())
            ,
            _ => throw new RgcException(ErrorCode.NotSet, SensitiveString.From($"Unknown object different type {objectDifference.GetType()}"))
        };
    }
}

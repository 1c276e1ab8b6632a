/*
 * Holds the result of comparing two whole databases and decides whether two such results
 * effectively match. It requires equal difference types, then asks the engine-name, object-list
 * and database-level property differences to match in turn, passing the optional reference
 * comparer to the last two.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record DatabaseDifference(
    DifferenceType DifferenceType,
    StringPropertyDifference EngineName,
    DatabaseObjectListPropertyDifference Objects,
    PropertyBagDifference DatabaseLevelProperties) : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not DatabaseDifference remote)
        {
            return false;
        }

        // The && chain stops at the first part that fails, so the later and costlier list
        // comparison runs only when the type and engine name already agree.
        return DifferenceType == remote.DifferenceType &&
               EngineName.EffectiveMatch(remote.EngineName) &&
               Objects.EffectiveMatch(remote.Objects, objectReferenceEqualityComparer) &&
               DatabaseLevelProperties.EffectiveMatch(remote.DatabaseLevelProperties, objectReferenceEqualityComparer);
    }
}

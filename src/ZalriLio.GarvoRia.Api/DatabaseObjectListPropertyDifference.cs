/*
 * Compares two lists of per-object differences by position. They match only when the difference
 * types agree, the lengths are equal and each pair at the same index effectively matches.
 */
using System.Linq;
using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record DatabaseObjectListPropertyDifference(
    DifferenceType DifferenceType,
    DatabaseObjectPropertyDifference[] Objects) : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not DatabaseObjectListPropertyDifference remote)
            return false;
        if ( !(DifferenceType == remote.DifferenceType) || Objects.Length != remote.Objects.Length)
            return false;
        // Zip pairs items by index, so the same objects in another order do not match. Without the
        // length check above, Zip would ignore extra trailing items.
        return Objects.Zip(remote.Objects).All(x => x.Item1.EffectiveMatch(x.Item2, objectReferenceEqualityComparer));
    }
}

/*
 * Represents a difference between array-valued properties as one difference per element, compared
 * element by element.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record PropertyArrayDifference(DifferenceType DifferenceType, PropertyDifferenceBase[] Members) 
    : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other, IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not PropertyArrayDifference typedOther)
        {
            return false;
        }

        // Kinds and lengths must agree, then each same-index pair must match recursively, so
        // members [A,B] against [B,A] fail.
        return DifferenceType == typedOther.DifferenceType && Members.Length == typedOther.Members.Length
                                                            && Members.Zip(typedOther.Members).All(x => x.Item1.EffectiveMatch(x.Item2, objectReferenceEqualityComparer));
    }
}

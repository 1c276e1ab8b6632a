/*
 * Compares one string-valued property between source and target. Two results that both report
 * Equal always match, whatever values they hold; in every other case all their fields must be
 * equal.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record StringPropertyDifference(
    DifferenceType DifferenceType,
    StringProperty ValueInSource,
    StringProperty ValueInTarget) : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not StringPropertyDifference remote)
        {
            return false;
        }

        // preserve sematics of difference not meaning exists in target and is different
        if (DifferenceType == DifferenceType.Equal && remote.DifferenceType == DifferenceType.Equal)
        {
            return true;
        }

        // Uses the record's generated value equality, so the difference type and both stored
        // values must all be equal.
        return Equals(remote);
    }
}

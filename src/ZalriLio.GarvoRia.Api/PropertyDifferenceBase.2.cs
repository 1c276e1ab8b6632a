using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

/// <summary>
/// Root of every comparison result; EffectiveMatch judges whether two results read the same, which
/// can be looser than record equality.
/// </summary>
public abstract record PropertyDifferenceBase(DifferenceType DifferenceType)
{
    /// <summary>
    /// determine whether these results are the same for person looking at the compare output.
    /// Properties with matching names, but different content will exist in both nodes, but others may be only one side etc.
    /// </summary>
    public abstract bool EffectiveMatch(PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null);
}

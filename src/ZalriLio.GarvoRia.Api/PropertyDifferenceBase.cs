using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

/// <summary>
///     Specifies a difference between the definition of two objects.
/// Root of every comparison result; EffectiveMatch judges whether two results read the same, which
/// can be looser than record equality.
/// </summary>
public abstract record PropertyDifferenceBase(DifferenceType DifferenceType)
{
    /// <summary>
    /// determine whether these results are the same for person looking at the compare output.
    /// Properties with matching names, but different content will exist in both nodes, but others may be only one side etc.
    /// Each difference kind defines its own match. The reference-pair comparer is optional and may
    /// be null.
    /// </summary>
    public abstract bool EffectiveMatch(
        PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null);
}

using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

/// <summary>
///     Specifies a difference between the definition of two objects.
/// </summary>
public abstract record PropertyDifferenceBase(DifferenceType DifferenceType)
{
    /// <summary>
    /// Each difference kind defines its own match. The reference-pair comparer is optional and may
    /// be null.
    /// </summary>
    public abstract bool EffectiveMatch(
        PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null);
}

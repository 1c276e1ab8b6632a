/*
 * Compares the differences found for one database object. It matches two results on difference
 * type and on the source/target reference pair. It then compares only the property entries that
 * report an actual change, matching them by property name and delegating each one to that
 * property's own difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record DatabaseObjectPropertyDifference(
    DifferenceType DifferenceType,
    ObjectReference SourceReference,
    ObjectReference TargetReference,
    Dictionary<PropertyName, PropertyDifferenceBase> Properties) : PropertyDifferenceBase(DifferenceType)
{
    /// <summary>
    /// Falls back to the target reference when there is no source, so an object that exists on only
    /// one side still reports a type. It assumes at least one of the two references is set.
    /// </summary>
    public ObjectType ObjectType => (SourceReference ?? TargetReference).ObjectType;
    public ObjectName? SourceName => SourceReference?.Last();
    public ObjectName? TargetName => TargetReference?.Last();

    public override bool EffectiveMatch(PropertyDifferenceBase other,
        IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not DatabaseObjectPropertyDifference remote)
        {
            return false;
        }

        // tidy up any property difference which don't warant the name "Difference" in
        // else sign up for the strictness that comes with it
        var filteredPropertiesThis = Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).ToDictionary();
        var filteredPropertiesOther = remote.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).ToDictionary();

        return DifferenceType == remote.DifferenceType
               && (objectReferenceEqualityComparer != null
                   ? objectReferenceEqualityComparer.Equals(
                       (SourceReference, TargetReference),
                       (remote.SourceReference, remote.TargetReference))
                   : Equals(SourceReference, remote.SourceReference)
                     && Equals(TargetReference, remote.TargetReference))
               && filteredPropertiesThis.Count == filteredPropertiesOther.Count
               && filteredPropertiesThis.Keys.All(key =>
                   filteredPropertiesOther.ContainsKey(key)
                   && filteredPropertiesThis[key].EffectiveMatch(filteredPropertiesOther[key], objectReferenceEqualityComparer));
    }
}

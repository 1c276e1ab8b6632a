/*
 * Represents a difference between property bags as one difference per named property, and compares
 * two such differences while ignoring Equal properties.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Api;

public record PropertyBagDifference(DifferenceType DifferenceType, Dictionary<PropertyName, PropertyDifferenceBase> Properties) 
    : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other, IEqualityComparer<(ObjectReference, ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        if (other is not PropertyBagDifference typedOther)
        {
            return false;
        }

        // Dropping Equal entries first lets a property marked Equal on one side and absent on the
        // other still match.
        var filteredPropertiesThis = Properties
            .Where(x => x.Value.DifferenceType != DifferenceType.Equal)
            .ToDictionary();
        
        var filteredPropertiesOther = typedOther.Properties
            .Where(x => x.Value.DifferenceType != DifferenceType.Equal)
            .ToDictionary();
        
        // With equal counts, checking each key from this side also proves the other side has no
        // extra keys.
        return DifferenceType == typedOther.DifferenceType
               && filteredPropertiesThis.Count == filteredPropertiesOther.Count
               && filteredPropertiesThis.Keys.All(key => filteredPropertiesOther.ContainsKey(key) && filteredPropertiesThis[key].EffectiveMatch(filteredPropertiesOther[key], objectReferenceEqualityComparer));
    }
}

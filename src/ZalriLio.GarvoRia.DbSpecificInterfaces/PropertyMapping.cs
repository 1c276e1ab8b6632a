/*
 * Pairs a source property with its target counterpart, either possibly null; Create just calls the
 * constructor.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public record PropertyMapping : Mapping<Property>
{
    public PropertyMapping(Property InSource, Property InTarget) : base(InSource, InTarget)
    {
    }

    public static PropertyMapping Create(Property inSource, Property inTarget) => new(inSource, inTarget);
}

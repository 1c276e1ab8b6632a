/*
 * Compares two string property values, given their object type, property name and options, and
 * returns a StringPropertyDifference.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IStringComparer
{
    StringPropertyDifference Compare(string left, string right, ObjectType objectType, PropertyName propertyName, ComparisonOptions options);
}

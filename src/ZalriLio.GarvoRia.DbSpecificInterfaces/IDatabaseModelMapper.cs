using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Two overloads match left against right at object and property-array level, each given the
/// parent for context.
/// </summary>
public interface IDatabaseModelMapper
{
    /// <summary>
    /// Options govern object matching; the property-array overload below takes no options, so its
    /// matching cannot depend on them.
    /// </summary>
    IEnumerable<ObjectMapping> Map(IDatabaseObjectList left, IDatabaseObjectList right, ObjectType parentType, PropertyName parentProperty, ComparisonOptions options);
    IEnumerable<PropertyMapping> Map(PropertyArray left, PropertyArray right, ObjectType parentType, PropertyName parentProperty);
}

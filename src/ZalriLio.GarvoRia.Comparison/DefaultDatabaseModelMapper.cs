/*
 * Default mapping strategy: objects from two lists are paired by full name through an outer join,
 * and property arrays are paired by index, with the shorter side padded by nulls.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;

namespace ZalriLio.GarvoRia.Comparison
{
    public class DefaultDatabaseModelMapper : IDatabaseModelMapper
    {
        public virtual IEnumerable<ObjectMapping> Map(IDatabaseObjectList left, IDatabaseObjectList right, ObjectType parentType, PropertyName parentProperty, ComparisonOptions options)
        {
            // A name found on only one side yields a mapping with the other side null, and a
            // duplicate full name on one side fails while building the lookup.
            return MapperUtils.OuterJoin(left, right, x => x.FullName, ObjectMapping.Create);
        }

        public IEnumerable<PropertyMapping> Map(PropertyArray left, PropertyArray right, ObjectType parentType, PropertyName parentProperty)
        {
            return PositionMapper.Map(left.Array, right.Array, PropertyMapping.Create);
        }
    }
}

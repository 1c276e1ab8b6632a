/*
 * Maps MySQL database objects between two sides. It first runs the default mapping, then gives
 * unmatched indexes a second pass that pairs them by name and then by equality, but only within
 * one table. Pairs the base mapping already made pass through unchanged, and unmatched non-index
 * entries are appended after the re-joined indexes.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Comparison;

public class MysqlDatabaseObjectMapper : DefaultDatabaseModelMapper
{
    public override IEnumerable<ObjectMapping> Map(
        IDatabaseObjectList left,
        IDatabaseObjectList right,
        ObjectType parentType,
        PropertyName parentProperty,
        ComparisonOptions options)
    {
        var (mapped, unmapped) =
            base.Map(left, right, parentType, parentProperty, options).SplitOn(m => m.IsMapped);

        // Only entries the base mapping left unmatched are split here: index entries are re-joined
        // below, and all others are kept as they are.
        var (indexMappings, other) = unmapped.SplitOn(x => x.ObjectType == MysqlObjectTypes.OTIndex);
        var comparer = new DatabaseComparer(this, new MysqlStringComparer());
        var (sourceObjects, targetObjects) = MapperUtils.SeparateSourceFromTargetUnmappedDatabaseObjects(indexMappings);
        var indexMappingsSame = MapperUtils.JoinByNameThenByEquality(
            new DatabaseObjectList(sourceObjects.ToList()), new DatabaseObjectList(targetObjects.ToList()), 
            null, null, options, comparer, IsSameTable);

        return mapped.Concat(indexMappingsSame).Concat(other);
    }

    private bool IsSameTable(
        DatabaseObject sourceIndex, 
        DatabaseObject targetIndex)
    {
        // Two indexes on different tables are never paired, even when their names or definitions
        // are equal.
        return sourceIndex.AsIndex().TableName.Equals(targetIndex.AsIndex().TableName);
    }
}

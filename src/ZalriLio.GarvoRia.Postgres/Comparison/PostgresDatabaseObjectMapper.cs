/*
 * Pairs Postgres objects and properties from the two sides of a comparison before they are diffed.
 * Object lists under a view's columns are paired by position. Table columns, and leftover unmapped
 * tables when rename detection is on, go through a name-then-equality join driven by a
 * DatabaseComparer built around this mapper. Everything else falls to DefaultDatabaseModelMapper.
 * Property arrays are special-cased for privileges and privilege types.
 */
using JetBrains.Annotations;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.Comparison;

[UsedImplicitly]
public class PostgresDatabaseObjectMapper : IDatabaseModelMapper
{
    public IEnumerable<ObjectMapping> Map(IDatabaseObjectList left, IDatabaseObjectList right, ObjectType parentType,
        PropertyName parentProperty, ComparisonOptions options)
    {
        // View columns are paired purely by ordinal position, so this branch runs whatever the
        // rename option says.
        if (parentType == PostgresObjectTypes.OTView && parentProperty == "columns")
        {
            return PositionMapper.Map(left, right, ObjectMapping.Create);
        }
        
        // The comparer wraps this mapper and is used only by the two name-then-equality joins
        // below.
        var baseModelMapper = new DatabaseComparer(this, new BasicStringComparer());

        // With rename detection on, table columns go entirely through the join, and the default
        // mapper is never consulted for them.
        if (parentType == PostgresObjectTypes.OTTable && parentProperty == "columns"
                                                      && options.DetectTableAndColumnRenames)
        {
            return MapperUtils.JoinByNameThenByEquality(left, right, parentType, parentProperty,
                options, baseModelMapper,
                (_, _) => true
            );
        }
        
        var defaultPlusAdd = new DefaultDatabaseModelMapper().Map(left, right, parentType, parentProperty, options);
        
        if (!options.DetectTableAndColumnRenames)
        {
            return defaultPlusAdd;
        }

        // Only unmapped entries are revisited; pairs the default mapper already made are kept as
        // they are.
        var (previousIsMapped, toBeMatched) =
            defaultPlusAdd.SplitOn(m => m.IsMapped);

        // Of the unmapped entries, only tables are retried as possible renames; other object types
        // pass through unchanged.
        var (previousIsTable, remainingToBeMatched) =
            toBeMatched.SplitOn(m => m.ObjectType == PostgresObjectTypes.OTTable);
        
        var (sourceUnmapped, targetUnmapped)
            = MapperUtils.SeparateSourceFromTargetUnmappedDatabaseObjects(previousIsTable);
        
        var newTables = MapperUtils.JoinByNameThenByEquality(
            new DatabaseObjectList(sourceUnmapped),
            new DatabaseObjectList(targetUnmapped),
            parentType, parentProperty,
            options, baseModelMapper,
            (_, _) => true
        );
        
        // The result holds the already-mapped pairs first, then unmapped non-tables, then the
        // re-joined tables.
        return previousIsMapped
            .Concat(remainingToBeMatched)
            .Concat(newTables);
    }

    public IEnumerable<PropertyMapping> Map(PropertyArray left, PropertyArray right,
        ObjectType parentType, PropertyName parentProperty)
    {
        if (parentProperty == "privileges")
        {
            // Privilege entries are matched on their grantee value rather than by the default
            // rule.
            return MapperUtils.MapPropertyBagsByProperty(
                left.AsPropertyBagArray(),
                right.AsPropertyBagArray(),
                new PropertyName("grantee")
            );
        }
        else if (parentProperty == "privilegeTypes")
        {
            // Privilege types are plain values, so they are outer-joined on their string form.
            return MapperUtils.OuterJoin(
                left.Array,
                right.Array,
                static p => p.AsString(),
                PropertyMapping.Create
            );
        }
        return new DefaultDatabaseModelMapper().Map(left, right, parentType, parentProperty);
    }
}

/*
 * Walks two database models side by side and builds a tree of difference records. Run starts from
 * the top-level object lists and the database-level properties. The injected mapper pairs the
 * items of each object list, and each pair goes to CompareDatabaseObject, which compares its
 * property bag key by key. CompareProperty then sends each value, by its runtime type, back into
 * list, array, object, bag or string comparison, so nesting recurses to any depth. At each level a
 * null side gives OnlyInSource or OnlyInTarget, and otherwise the result is Different if any child
 * is not Equal.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Comparison;

/// <summary>
/// Compares two database models. Every comparison yields a difference whose type is OnlyInTarget,
/// OnlyInSource, Different or Equal, built from nested differences.
/// </summary>
public class DatabaseComparer : IDatabaseComparer
{
    /// <summary>
    /// Pairs source items with target items, both for object lists and for property arrays; every
    /// comparison of lists or arrays depends on its pairing.
    /// </summary>
    readonly IDatabaseModelMapper _mapper;
    /// <summary>
    /// Decides equality for string values that are present on both sides, given the owning object
    /// type and property name.
    /// </summary>
    readonly IStringComparer _stringComparer;

    public DatabaseComparer(IDatabaseModelMapper mapper,
        IStringComparer stringComparer)
    {
        _mapper = mapper;
        _stringComparer = stringComparer;
    }

    /// <summary>
    /// The returned DatabaseDifference takes its overall type from the top-level object list alone;
    /// the engine-name and database-level property results are only carried inside it.
    /// </summary>
    public DatabaseDifference Run(DomainTypes.Model.Database source, DomainTypes.Model.Database target, IReadOnlyCollection<ObjectTypeDescriptor> topLevelObjectTypes, IRgcProgressReporter progress, ComparisonOptions options)
    {
        var sourceObjects = source.Objects;
        var targetObjects = target.Objects;

        var objectListDifference = CompareDatabaseObjectLists(sourceObjects, targetObjects, null, null, topLevelObjectTypes, progress, options);
        // Database-level properties are compared under a fixed "database" object type, since there
        // is no owning object to take the type from.
        var propertyBagDifference = ComparePropertyBags(source.DatabaseLevelProperties, target.DatabaseLevelProperties, new ObjectType("database"), options);

        // Engine names are compared with ==, while the difference records their JdbcString forms
        // for display.
        var engineNameDifference = new StringPropertyDifference(
            source.EngineName == target.EngineName ? DifferenceType.Equal : DifferenceType.Different,
            source.EngineName.JdbcString.AsProperty(), target.EngineName.JdbcString.AsProperty());

        return new DatabaseDifference(objectListDifference.DifferenceType, engineNameDifference, objectListDifference, propertyBagDifference);
    }

    /// <summary>
    /// Used for nested lists found inside properties: it passes no friendly type names and discards
    /// progress, so progress is reported only for the top-level list.
    /// </summary>
    PropertyDifferenceBase CompareDatabaseObjectLists(IDatabaseObjectList? sourceObjects, IDatabaseObjectList? targetObjects, ObjectType? parentType, PropertyName? parentProperty, ComparisonOptions options)
        => CompareDatabaseObjectLists(sourceObjects, targetObjects, parentType, parentProperty, Array.Empty<ObjectTypeDescriptor>(), new NullProgressReporter(), options);

    DatabaseObjectListPropertyDifference CompareDatabaseObjectLists(IDatabaseObjectList? sourceObjects, IDatabaseObjectList? targetObjects, ObjectType? parentType, PropertyName? parentProperty, IReadOnlyCollection<ObjectTypeDescriptor> topLevelObjectTypes, IRgcProgressReporter progress, ComparisonOptions options)
    {
        // A missing list is mapped as an empty list, but the original nullable arguments are kept
        // for the result type further down, so a null list still yields OnlyInTarget or
        // OnlyInSource.
        var sourceList = sourceObjects ?? new DatabaseObjectList(new List<DatabaseObject>());
        var targetList = targetObjects ?? new DatabaseObjectList(new List<DatabaseObject>());
        var mappings = _mapper.Map(sourceList, targetList, parentType, parentProperty, options).ToArray();

        if (options.Filter is not null)
        {
            // Objects excluded by the filter are re-paired as target against target, so they
            // compare Equal. An excluded object that exists only in source becomes (null, null)
            // and is dropped by the Where below.
            mappings = mappings
                .Select(
                    mapping => ComparisonFilter.MappingIncludedByFilter(mapping, options.Filter)
                        ? mapping
                        : new ObjectMapping(mapping.InTarget, mapping.InTarget)
                )
                .Where(o => o.InSource != null || o.InTarget != null)
                .ToArray();
        }

        // Progress is throttled. When reports are skipped, the message counts how many comparisons
        // passed since the last one, e.g. "5 more objects compared. Next:".
        var progressReporter = progress.CountUpToThrottled(mappings.Length, numberSkipped => $"{numberSkipped} more objects compared. Next:");

        var objectDifferences = new List<DatabaseObjectPropertyDifference>(mappings.Length);
        // ToDictionary throws if two descriptors share a Type; duplicate types must not be passed
        // in.
        var friendlyTypeNames = topLevelObjectTypes.ToDictionary(x => x.Type, y => y.SentenceCase);

        foreach (var (source, target) in mappings)
        {
            // The text only describes the pair for the progress report. A mapping with both sides
            // null should be impossible after the mapper and filter, so it is treated as an
            // internal error.
            var description = (source, target) switch
            {
                (var sourceObject and not null, not null) => $"Comparing {GetFriendlyObjectName(sourceObject, friendlyTypeNames)} in source to {GetFriendlyObjectName(target, friendlyTypeNames)} in target",
                (var sourceObject and not null, null) => $"{GetFriendlyObjectName(sourceObject, friendlyTypeNames)} in source only",
                (null, var targetObject and not null) => $"{GetFriendlyObjectName(targetObject, friendlyTypeNames)} in target only",
                (null, null) => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Object mapper produced null on both sides"))
            };

            progressReporter.Report(description);

            objectDifferences.Add(CompareDatabaseObject(source, target, options));
        }

        // The nullable inputs decide this: if the source list was null, the list is OnlyInTarget
        // even if the target list is empty.
        var differenceType = CalculateDifferenceType(sourceObjects, targetObjects, objectDifferences);

        return new DatabaseObjectListPropertyDifference(differenceType, objectDifferences.ToArray());

        static string GetFriendlyObjectName(DatabaseObject obj, IReadOnlyDictionary<ObjectType, string> friendlyTypeNames)
        {
            // Types without a friendly name fall back to ObjectType.ToString(), which is always
            // the case for nested lists, since they pass an empty descriptor array.
            var typeName = friendlyTypeNames.GetValueOrDefault(obj.FullName.ObjectType, obj.FullName.ObjectType.ToString());
            return $"[{typeName}] {obj.FullName.Last().ToHumanReadableString()}";
        }
    }

    public DatabaseObjectPropertyDifference CompareDatabaseObject(DatabaseObject? sourceObject, DatabaseObject? targetObject, ComparisonOptions options)
    {
        // The caller must supply at least one non-null object; the type comes from the source when
        // present.
        var objectType = (sourceObject ?? targetObject)!.ObjectType;

        var propertiesDifference = ComparePropertyBags(sourceObject?.Properties, targetObject?.Properties, objectType, options);

        var nameDiff = CalculateNameDiff(sourceObject?.FullName, targetObject?.FullName);

        // The name difference feeds only the result type: a rename alone marks the object
        // Different, but the returned record holds only the property differences.
        var differenceType = CalculateDifferenceType(sourceObject, targetObject, new PropertyDifferenceBase[] { propertiesDifference, nameDiff });

        return new DatabaseObjectPropertyDifference(differenceType, sourceObject?.FullName, targetObject?.FullName, propertiesDifference.Properties);
    }

    PropertyBagDifference ComparePropertyBags(IPropertyDictionary? sourcePropertiesMaybe, IPropertyDictionary? targetPropertiesMaybe, ObjectType parentType, ComparisonOptions options)
    {
        // Substituting empty dictionaries lets the key loop run, while the nullable originals
        // still decide OnlyInSource/OnlyInTarget at the end.
        var source = sourcePropertiesMaybe ?? new PropertyDictionary();
        var target = targetPropertiesMaybe ?? new PropertyDictionary();

        // The key set is the union of both sides, so a key present on one side only yields a
        // one-sided difference for that property.
        var allKeys = source.Keys.Union(target.Keys).ToArray();
        var subDifferences = new Dictionary<PropertyName, PropertyDifferenceBase>(allKeys.Length);

        foreach (var key in allKeys)
        {
            var targetValue = target.GetValueOrDefault(key);
            var sourceValue = source.GetValueOrDefault(key);

            // An excluded property is compared as target against target: Equal if the target has
            // it, or skipped entirely when the target lacks it, because both sides are then null.
            if (!ComparisonFilter.PropertyIncludedByFilter(key, options.Filter))
            {
                sourceValue = targetValue;
            }

            if (sourceValue is not null || targetValue is not null)
            {
                var propertyDiff = CompareProperty(sourceValue, targetValue, parentType, key, options);
                subDifferences.Add(key, propertyDiff);
            }
        }

        return new PropertyBagDifference(CalculateDifferenceType(sourcePropertiesMaybe, targetPropertiesMaybe, subDifferences.Values), subDifferences);
    }

    public static StringPropertyDifference CalculateNameDiff(ObjectReference? sourceRef, ObjectReference? targetRef)
    {
        // Only the last segment of each reference is compared, so objects whose names differ only
        // in their parent parts count as equal by name.
        var sourceName = sourceRef?.Last().ToString()?.AsProperty();
        var targetName = targetRef?.Last().ToString()?.AsProperty();
        if (sourceName is null)
        {
            return new StringPropertyDifference(DifferenceType.OnlyInTarget, null, targetName);
        }

        if (targetName is null)
        {
            return new StringPropertyDifference(DifferenceType.OnlyInSource, sourceName, null);
        }

        // Names are compared with ordinal string equality, e.g. "Orders" vs "orders" gives
        // Different; _stringComparer is not used for names.
        var differenceType = sourceName.String == targetName.String ? DifferenceType.Equal : DifferenceType.Different;
        return new StringPropertyDifference(differenceType, sourceName.String.AsProperty(), targetName.String.AsProperty());
    }

    /// <summary>
    /// Lets a list-level result override the per-item results. For example, a list removed from the
    /// target stays OnlyInSource even if none of its items were visited.
    /// </summary>
    public static DifferenceType CalculateDifferenceType(DifferenceType objectListDifferenceType, IEnumerable<PropertyDifferenceBase> visitedDifferences)
    {
        // If all objects in the source collection are missing
        // in the target, there is no need to check whether the properties
        // of each object are identical.
        return objectListDifferenceType switch
        {
            DifferenceType.OnlyInSource => DifferenceType.OnlyInSource,
            DifferenceType.OnlyInTarget => DifferenceType.OnlyInTarget,
            _ => visitedDifferences.Any(d => d.DifferenceType != DifferenceType.Equal) ? DifferenceType.Different : DifferenceType.Equal,
        };
    }

    /// <summary>
    /// A null source wins over a null target. If both are null, the result is OnlyInTarget.
    /// </summary>
    internal static DifferenceType CalculateDifferenceType(object? sourceThing, object? targetThing, IEnumerable<PropertyDifferenceBase> subDifferences)
    {
        // Null checks run before the sub-differences are looked at, so a missing side decides the
        // result even if there are no sub-differences.
        if (sourceThing is null)
        {
            return DifferenceType.OnlyInTarget;
        }

        if (targetThing is null)
        {
            return DifferenceType.OnlyInSource;
        }

        return subDifferences.Select(x => x.DifferenceType).Any(x => x != DifferenceType.Equal) ? DifferenceType.Different : DifferenceType.Equal;
    }

    PropertyDifferenceBase CompareProperty(Property? sourceValue, Property? targetValue, ObjectType parentType, PropertyName parentProperty, ComparisonOptions options)
    {
        // The dispatch type comes from the source value when present, so the source's type decides
        // which comparer runs.
        var type = (sourceValue ?? targetValue)!.GetType();

        // An empty array and an empty object list are treated as the same thing: the target is
        // replaced with an empty value of the source's type, so the type assertion below passes
        // and the pair compares Equal.
        if (sourceValue is PropertyArray { Array.Count: 0 } && targetValue is DatabaseObjectListProperty { Objects.Count: 0 })
        {
            targetValue = new PropertyArray(Array.Empty<Property>());
        }
        
        if (sourceValue is DatabaseObjectListProperty { Objects.Count: 0 } && targetValue is PropertyArray { Array.Count: 0})
            {
            targetValue = new DatabaseObjectListProperty(new DatabaseObjectList(Array.Empty<DatabaseObject>()));
            }
       
        if (sourceValue is not null && targetValue is not null)
        {
            // Apart from the empty-collection cases above, both sides must have the same runtime
            // type.
            RgcAssertions.FailIf(sourceValue.GetType() != targetValue.GetType(), SensitiveString.KnownSafe($"Trying to compare properties of different types (source is {sourceValue.GetType()} but target is {targetValue.GetType()}"));
        }

        // The checks test exact types with ==, so a subclass of one of these property types
        // reaches the throw at the end.
        if (type == typeof(StringProperty))
        {
            return CompareStringProperties((StringProperty?)sourceValue, (StringProperty?)targetValue, parentType, parentProperty, options);
        }

        if (type == typeof(DatabaseObjectListProperty))
        {
            return CompareDatabaseObjectLists(((DatabaseObjectListProperty?)sourceValue)?.Objects, ((DatabaseObjectListProperty?)targetValue)?.Objects, parentType, parentProperty, options);
        }

        if (type == typeof(PropertyArray))
        {
            return CompareArrays((PropertyArray?)sourceValue, (PropertyArray?)targetValue, parentType, parentProperty, options);
        }

        if (type == typeof(DatabaseObjectProperty))
        {
            return CompareDatabaseObject(((DatabaseObjectProperty?)sourceValue)?.DatabaseObject, ((DatabaseObjectProperty?)targetValue)?.DatabaseObject, options);
        }

        if (type == typeof(PropertyBag))
        {
            return ComparePropertyBags(((PropertyBag?)sourceValue)?.Properties, ((PropertyBag?)targetValue)?.Properties, parentType, options);
        }

        throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Unknown property implementation: " + type.FullName));
    }

    PropertyArrayDifference CompareArrays(PropertyArray? sourceValue, PropertyArray? targetValue, ObjectType parentType, PropertyName parentProperty, ComparisonOptions options)
    {
        // Null arrays are mapped as empty ones. Each pair the mapper returns is compared
        // recursively through CompareProperty, so array elements can be any supported property
        // kind.
        var mapped = _mapper.Map(sourceValue ?? new PropertyArray(new List<Property>()), targetValue ?? new PropertyArray(new List<Property>()), parentType, parentProperty)
            .Select(x => CompareProperty(x.InSource, x.InTarget, parentType, parentProperty, options))
            .ToArray();

        // The original, possibly null, arrays decide OnlyInTarget or OnlyInSource.
        return new PropertyArrayDifference(CalculateDifferenceType(sourceValue, targetValue, mapped), mapped);

    }

    /// <summary>
    /// A missing side produces a one-sided difference here, without calling _stringComparer; only
    /// values present on both sides reach it.
    /// </summary>
    StringPropertyDifference CompareStringProperties(StringProperty? sourceValue, StringProperty? targetValue, ObjectType objectType, PropertyName propertyName, ComparisonOptions options)
    {
        if (sourceValue is null)
        {
            return new StringPropertyDifference(DifferenceType.OnlyInTarget, null, targetValue);
        }

        if (targetValue is null)
        {
            return new StringPropertyDifference(DifferenceType.OnlyInSource, sourceValue, null);
        }

        // Both values are passed as their ToString() text along with the object type, property
        // name and options, and _stringComparer builds the whole difference record.
        return _stringComparer.Compare(sourceValue.ToString()!, targetValue.ToString()!, objectType, propertyName, options);
    }
}

/*
 * Rebuilds one side of a comparison, source or target, from a difference tree: either a whole
 * database, a single object, or a single property. The database methods rebuild the database-level
 * property bag and the top-level object list through the property methods, then read the engine
 * name from the chosen side. The property methods switch on the difference subtype and recurse
 * through object lists, objects, bags and arrays. At every level, entries that exist only on the
 * other side are filtered out before recursing, so the precondition check at the top of each
 * property call holds. The source and target halves mirror each other; they differ only in which
 * side's values they read and which difference type they exclude.
 */
using System.Collections.Frozen;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using static ZalriLio.GarvoRia.Error.SensitiveString;

namespace ZalriLio.GarvoRia.Model.Comparison;

public static class DifferenceExtensions
{
    /// <summary>
    /// Rebuilds the source-side database; throws if the source has no engine name.
    /// </summary>
    public static Database ReconstructSourceDatabase(
        this DatabaseDifference difference
    )
    {
        var reconstructedProperties = ReconstructSourceProperty(
            difference.DatabaseLevelProperties,
            "database level properties"
        );

        var reconstructedObjects = ReconstructSourceProperty(
            difference.Objects,
            "database level objects"
        );

        // The engine name is a string difference, so a database that exists only in the target has
        // no source value here, and the method stops instead of building a database without an
        // engine.
        var engineNameProperty = difference.EngineName.ValueInSource;
        if (engineNameProperty is null)
        {
            throw RgcAssertions.UnhandledException(
                SensitiveString.From($"unexpected missing engine name in source")
            );
        }

        // The casts depend on the bag difference yielding a PropertyBag and the object list
        // difference yielding a DatabaseObjectListProperty; any other subtype in those slots makes
        // the cast throw InvalidCastException.
        return new Database(
            new EngineName(engineNameProperty.String),
            ((PropertyBag)reconstructedProperties).Properties,
            ((DatabaseObjectListProperty)reconstructedObjects).Objects
        );
    }

    /// <summary>
    /// Rebuilds the source-side object from an object difference, keeping the source reference and
    /// every property that also existed in the source.
    /// </summary>
    public static DatabaseObject ReconstructSourceObject(
        this DatabaseObjectPropertyDifference objectDifference
    )
    {
        var objectReference = objectDifference.SourceReference;
        // The message lambda runs only when the check fails, and it reports the target reference
        // to help identify a difference that has no source object.
        RgcAssertions.FailIf(
            objectReference == null,
            () =>
                SensitiveString.From(
                    $"ReconstructSourceObject() called on difference without source object "
                    + $"({KnownSafe(objectDifference.DifferenceType.ToString())} "
                    + $"[{KnownSafe(objectDifference.ObjectType.Type)}] "
                    + $"target: {objectDifference.TargetReference})"
                )
        );

        // OnlyInTarget properties are dropped before recursing, because ReconstructSourceProperty
        // rejects them; the property key's name is passed along only for error messages.
        var reconstructedProperties = objectDifference
            .Properties.Where(x => x.Value.DifferenceType != DifferenceType.OnlyInTarget)
            .ToDictionary(
                p => p.Key,
                p => p.Value.ReconstructSourceProperty(p.Key.Name)
            );

        return new DatabaseObject(
            objectReference,
            reconstructedProperties
        );
    }

    public static Property ReconstructSourceProperty(
        this PropertyDifferenceBase objectDifference,
        string propertyName
    )
    {
        // Precondition: a difference that exists only in the target has no source value to return,
        // so callers must filter such entries out first, as every recursive call in this class
        // does.
        RgcAssertions.FailIf(
            objectDifference.DifferenceType == DifferenceType.OnlyInTarget,
            () =>
                SensitiveString.From(
                    $"ReconstructSourceProperty() called on difference without source property "
                    + $"({KnownSafe(objectDifference.DifferenceType.ToString())} "
                    + $"[{KnownSafe(propertyName)}])"
                )
        );

        // Strings return the source value directly, and data properties unwrap SourceValue. Lists
        // and bags drop OnlyInTarget entries, then rebuild each remaining entry. For arrays, the
        // index in the name comes from the unfiltered member list: with members [OnlyInTarget,
        // Equal], the surviving member becomes element 0 of the result but is named "cols[1]" when
        // propertyName is "cols". Any other subtype throws an Unhandled RgcException.
        return objectDifference switch
        {
            StringPropertyDifference x => x.ValueInSource,
            DatabaseObjectListPropertyDifference objectsCollection
                => new DatabaseObjectListProperty(
                    new DatabaseObjectList(
                        objectsCollection
                            .Objects.Where(c =>
                                c.DifferenceType != DifferenceType.OnlyInTarget
                            )
                            .Select(ReconstructSourceObject)
                            .ToArray()
                    )
                ),
            DatabaseObjectPropertyDifference objectProperty
                => new DatabaseObjectProperty(
                    objectProperty.ReconstructSourceObject()
                ),
            PropertyBagDifference bagProperty
                => new PropertyBag(
                    bagProperty
                        .Properties.Where(p =>
                            p.Value.DifferenceType != DifferenceType.OnlyInTarget
                        )
                        .ToDictionary(
                            property => property.Key,
                            property =>
                                property.Value.ReconstructSourceProperty(
                                    property.Key.Name
                                )
                        )
                ),
            PropertyArrayDifference propertyArray
                => new PropertyArray(
                    propertyArray
                        .Members.Select(
                            (element, index) => new { element, index }
                        )
                        .Where(x => x.element.DifferenceType != DifferenceType.OnlyInTarget)
                        .Select(x =>
                            x.element.ReconstructSourceProperty($"{propertyName}[{x.index}]")
                        )
                        .ToArray()
                ),
            DataPropertyDifference x => new DataProperty(x.SourceValue!.Value),
            _ => throw new RgcException(
                ErrorCode.Unhandled,
                SensitiveString.From(
                    $"Unknown object difference type {objectDifference.GetType()}"
                )
            )
        };
    }

    /// <summary>
    /// Mirror of ReconstructSourceDatabase for the target side; it throws if the target has no
    /// engine name.
    /// </summary>
    public static Database ReconstructTargetDatabase(
        this DatabaseDifference difference
    )
    {
        var reconstructedProperties = ReconstructTargetProperty(
            difference.DatabaseLevelProperties,
            "database level properties"
        );

        var reconstructedObjects = ReconstructTargetProperty(
            difference.Objects,
            "database level objects"
        );

        // A database present only in the source has no target engine name, so reconstruction stops
        // here.
        var engineNameProperty = difference.EngineName.ValueInTarget;
        if (engineNameProperty is null)
        {
            throw RgcAssertions.UnhandledException(
                SensitiveString.From($"unexpected missing engine name in target")
            );
        }

        // This uses the same casts as the source side, relying on the bag and object list
        // differences producing PropertyBag and DatabaseObjectListProperty.
        return new Database(
            new EngineName(engineNameProperty.String),
            ((PropertyBag)reconstructedProperties).Properties,
            ((DatabaseObjectListProperty)reconstructedObjects).Objects
        );
    }

    /// <summary>
    /// Rebuilds the target-side object, keeping the target reference and every property that also
    /// existed in the target.
    /// </summary>
    public static DatabaseObject ReconstructTargetObject(
        this DatabaseObjectPropertyDifference objectDifference
    )
    {
        var objectReference = objectDifference.TargetReference;
        // The failure message reports the source reference for context, because the target
        // reference is the missing value.
        RgcAssertions.FailIf(
            objectReference == null,
            () =>
                SensitiveString.From(
                    $"ReconstructTargetObject() called on difference without target object "
                    + $"({KnownSafe(objectDifference.DifferenceType.ToString())} "
                    + $"[{KnownSafe(objectDifference.ObjectType.Type)}] "
                    + $"source: {objectDifference.SourceReference})"
                )
        );

        // OnlyInSource properties are excluded here so that ReconstructTargetProperty's
        // precondition is never violated during recursion.
        var reconstructedProperties = objectDifference.Properties.Where(x =>
                x.Value.DifferenceType != DifferenceType.OnlyInSource)
            .ToDictionary(
                p => p.Key,
                p => p.Value.ReconstructTargetProperty(p.Key.Name)
            );

        // A null target reference has already failed the assertion above, so the object is only
        // built with a present reference.
        return new DatabaseObject(objectReference, reconstructedProperties);
    }

    /// <summary>
    /// Returns the target-side value of a property difference, recursing through nested structures.
    /// </summary>
    public static Property ReconstructTargetProperty(
        this PropertyDifferenceBase objectDifference,
        string propertyName
    )
    {
        // Precondition: an OnlyInSource difference has no target value, so callers must filter
        // such entries out before calling.
        RgcAssertions.FailIf(
            objectDifference.DifferenceType == DifferenceType.OnlyInSource,
            () =>
                SensitiveString.From(
                    $"ReconstructTargetProperty() called on difference without target property "
                    + $"({KnownSafe(objectDifference.DifferenceType.ToString())} "
                    + $"[{KnownSafe(propertyName)}])"
                )
        );

        // The branches match the source switch but read ValueInTarget and TargetValue and drop
        // OnlyInSource entries. Array element names still use the index from before filtering, so
        // a name identifies the member's position in the difference array, not in the rebuilt
        // array.
        return objectDifference switch
        {
            StringPropertyDifference x => x.ValueInTarget,
            DatabaseObjectListPropertyDifference objectsCollection
                => new DatabaseObjectListProperty(
                    new DatabaseObjectList(
                        objectsCollection
                            .Objects.Where(c =>
                                c.DifferenceType != DifferenceType.OnlyInSource
                            )
                            .Select(ReconstructTargetObject)
                            .ToArray()
                    )
                ),
            DatabaseObjectPropertyDifference objectProperty
                => new DatabaseObjectProperty(
                    objectProperty.ReconstructTargetObject()
                ),
            PropertyBagDifference bagProperty
                => new PropertyBag(
                    bagProperty
                        .Properties.Where(p =>
                            p.Value.DifferenceType != DifferenceType.OnlyInSource
                        )
                        .ToDictionary(
                            property => property.Key,
                            property =>
                                property.Value.ReconstructTargetProperty(
                                    property.Key.Name
                                )
                        )
                ),
            PropertyArrayDifference propertyArray
                => new PropertyArray(
                    propertyArray
                        .Members.Select(
                            (element, index) => new { element, index }
                        )
                        .Where(x =>
                            x.element.DifferenceType != DifferenceType.OnlyInSource
                        )
                        .Select(x =>
                            x.element.ReconstructTargetProperty(
                                $"{propertyName}[{x.index}]"
                            )
                        )
                        .ToArray()
                ),
            DataPropertyDifference x => new DataProperty(x.TargetValue!.Value),
            _ => throw new RgcException(
                ErrorCode.Unhandled,
                SensitiveString.From(
                    $"Unknown object difference type {objectDifference.GetType()}"
                )
            )
        };
    }
}

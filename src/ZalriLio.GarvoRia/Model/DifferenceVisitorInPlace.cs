/*
 * Walks a DatabaseDifference tree without building anything, leaving subclasses to act in
 * overridden hooks. The database-level property bag is visited before the object list. Each
 * object's properties, each bag entry and each array member go through one type switch that
 * recurses into object lists, objects, bags and arrays. String and data differences reach leaf
 * hooks with empty bodies, and unknown difference types throw.
 */
namespace ZalriLio.GarvoRia.Model;

using Api;
using Api.Model.Properties;
using Error;

public abstract class DifferenceVisitorInPlace
{
    /// <summary>
    /// Only the property bag and the object list are walked here; the engine name is not passed to
    /// any hook.
    /// </summary>
    protected virtual void VisitDatabaseDifference(DatabaseDifference databaseDifference)
    {
        VisitPropertyBag(databaseDifference.DatabaseLevelProperties);
        VisitDatabaseObjectListPropertyDifference(databaseDifference.Objects);
    }

    protected virtual void VisitDatabaseObjectListPropertyDifference(DatabaseObjectListPropertyDifference objectList)
    {
        foreach (var databaseObjectPropertyDifference in objectList.Objects)
        {
            VisitDatabaseObjectPropertyDifference(databaseObjectPropertyDifference);
        }
    }

    /// <summary>
    /// Each property of one object is visited in the dictionary's enumeration order, together with
    /// its name.
    /// </summary>
    protected virtual void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        foreach (var (propertyName, propertyDiff) in obj.Properties)
        {
            VisitPropertyDifference(propertyName, propertyDiff);
        }
    }

    /// <summary>
    /// Named entries from objects and bags arrive here; the default ignores the name and forwards
    /// to the type switch.
    /// </summary>
    protected virtual void VisitPropertyDifference(PropertyName name, PropertyDifferenceBase propertyDiff)
    {
        VisitPropertyDifference(propertyDiff);
    }

    protected virtual void VisitPropertyDifference(PropertyDifferenceBase propertyDiff)
    {
        switch (propertyDiff)
        {
            case StringPropertyDifference stringDiff:
                VisitStringDifference(stringDiff);
                break;
            case DatabaseObjectListPropertyDifference objectListDiff:
                VisitDatabaseObjectListPropertyDifference(objectListDiff);
                break;
            case DatabaseObjectPropertyDifference objectDiff:
                VisitDatabaseObjectPropertyDifference(objectDiff);
                break;
            case PropertyBagDifference objectBagDiff:
                VisitPropertyBag(objectBagDiff);
                break;
            case PropertyArrayDifference objectArrayDiff:
                VisitPropertyArray(objectArrayDiff);
                break;
            case DataPropertyDifference dataDiff:
                VisitDataProperty(dataDiff);
                break;
            default:
                throw RgcAssertions.UnhandledException(SensitiveString.From($"Unknown object difference type {propertyDiff.GetType()}"));
        }
    }

    protected virtual void VisitDataProperty(DataPropertyDifference dataPropertyDifference)
    {
    }

    protected virtual void VisitStringDifference(StringPropertyDifference stringDiff)
    {
    }

    protected virtual void VisitPropertyBag(PropertyBagDifference propertyBagDiff)
    {
        foreach (var (propertyName, propertyDiff) in propertyBagDiff.Properties)
        {
            VisitPropertyDifference(propertyName, propertyDiff);
        }
    }

    /// <summary>
    /// Members carry no name, so they skip the name-taking overload and go straight to the type
    /// switch.
    /// </summary>
    protected virtual void VisitPropertyArray(PropertyArrayDifference propertyArrayDiff)
    {
        foreach (var propertyDiff in propertyArrayDiff.Members)
        {
            VisitPropertyDifference(propertyDiff);
        }
    }
}

/*
 * Walks a tree of property differences depth-first, passing each difference to a virtual method
 * for its kind. The default methods only recurse, so a subclass overrides the kinds it needs, such
 * as string changes, which are the leaves. Object lists descend to their objects, objects and
 * property bags descend to their named property differences, and arrays descend to their unnamed
 * members.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Comparison;

using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model;

public abstract class DifferenceVisitor
{
    public virtual void VisitDatabaseObjectListPropertyDifference(DatabaseObjectListPropertyDifference objectList)
    {
        foreach (var objdiff in objectList.Objects)
        {
            VisitDatabaseObjectPropertyDifference(objdiff);
        }
    }

    public virtual void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        foreach (var (propname, propdiff) in obj.Properties)
        {
            VisitPropertyDifference(propname, propdiff);
        }
    }

    /// <summary>
    /// By default the name is dropped. Array members enter through the unnamed overload, so a
    /// subclass that overrides only this named overload never sees them.
    /// </summary>
    public virtual void VisitPropertyDifference(PropertyName name, PropertyDifferenceBase propertyDiff) =>
        VisitPropertyDifference(propertyDiff);

    /// <summary>
    /// Any difference type without a case here throws instead of being skipped.
    /// </summary>
    public virtual void VisitPropertyDifference(PropertyDifferenceBase propertyDiff)
    {
        switch (propertyDiff)
        {
            case StringPropertyDifference stringDiff:
                VisitStringDifference(stringDiff);
                break;
            case DatabaseObjectListPropertyDifference obs:
                VisitDatabaseObjectListPropertyDifference(obs);
                break;
            case DatabaseObjectPropertyDifference ob:
                VisitDatabaseObjectPropertyDifference(ob);
                break;
            case PropertyBagDifference propertyBag:
                VisitPropertyBag(propertyBag);
                break;
            case PropertyArrayDifference propertyArray:
                VisitPropertyArray(propertyArray);
                break;
            default:
                throw RgcAssertions.UnhandledException(
                    SensitiveString.From($"Unknown object different type {propertyDiff.GetType()}"));
        }
    }

    /// <summary>
    /// A leaf of the walk, which does nothing by default.
    /// </summary>
    public virtual void VisitStringDifference(StringPropertyDifference stringDiff)
    {
    }


    public virtual void VisitPropertyBag(PropertyBagDifference propertyBagDiff)
    {
        foreach (var (propName, propDiff) in propertyBagDiff.Properties)
        {
            VisitPropertyDifference(propName, propDiff);
        }
    }

    public virtual void VisitPropertyArray(PropertyArrayDifference propertyArrayDiff)
    {
        foreach (var elementxDiff in propertyArrayDiff.Members)
        {
            VisitPropertyDifference(elementxDiff);
        }
    }
}

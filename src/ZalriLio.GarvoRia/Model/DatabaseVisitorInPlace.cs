/*
 * Walks a Database model depth-first and returns nothing, so subclasses act through side effects
 * by overriding its hooks. Control goes from the database's object list to each object, into its
 * property bag, and then through a type switch that recurses into nested arrays, bags, objects and
 * object lists. Strings and data properties end the recursion at empty hooks meant for overriding,
 * and any other property type throws.
 */
namespace ZalriLio.GarvoRia.Model;


using Api.Model.Properties;

using Error;

using static Error.RgcAssertions;

using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model.Properties;

public abstract class DatabaseVisitorInPlace
{
    public virtual void VisitDatabase(Database database)
    {
        VisitObjectList(database.Objects);
    }

    protected virtual void VisitObjectList(IDatabaseObjectList databaseObjects)
    {
        foreach (var databaseObject in databaseObjects)
        {
            VisitDatabaseObject(databaseObject);
        }
    }

    protected virtual void VisitDatabaseObject(DatabaseObject databaseObject)
    {
        VisitPropertyBag(databaseObject.Properties);
    }

    protected virtual void VisitPropertyBag(IReadOnlyDictionary<PropertyName, Property> databaseObjectProperties)
    {
        foreach (var (propertyName, propertyValue) in databaseObjectProperties)
        {
            VisitProperty(propertyName, propertyValue);
        }
    }

    /// <summary>
    /// Bag entries arrive here with their key, but the default drops the name, so a subclass that
    /// needs the key overrides this overload.
    /// </summary>
    protected virtual void VisitProperty(PropertyName name, Property value)
    {
        VisitProperty(value);
    }

    protected virtual void VisitProperty(Property value)
    {
        switch (value)
        {
            case StringProperty stringProperty:
                VisitString(stringProperty.String);
                break;
            case PropertyArray propertyArray:
                VisitArray(propertyArray.Array);
                break;
            case PropertyBag objectPropertyBag:
                VisitPropertyBag(objectPropertyBag.Properties);
                break;
            case DatabaseObjectProperty databaseObjectProperty:
                VisitDatabaseObject(databaseObjectProperty.DatabaseObject);
                break;
            case DatabaseObjectListProperty databaseObjectListProperty:
                VisitObjectList(databaseObjectListProperty.Objects);
                break;
            case DataProperty dataProperty:
                VisitData(dataProperty);
                break;
            // An unknown Property subclass is not skipped silently: the walk stops with an
            // unhandled-error exception naming its runtime type.
            default:
                throw UnhandledException(SensitiveString.KnownSafe("Unhandled property type " + value.GetType().Name));
        }
    }

    protected virtual void VisitData(DataProperty data)
    {
    }

    protected virtual void VisitString(string value)
    {
    }

    /// <summary>
    /// Array items go straight to the name-less VisitProperty overload, so the name-taking overload
    /// never sees them.
    /// </summary>
    private void VisitArray(IReadOnlyList<Property> value)
    {
        foreach (var item in value)
        {
            VisitProperty(item);
        }
    }
}

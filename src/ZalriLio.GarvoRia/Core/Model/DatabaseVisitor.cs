/*
 * Serves as the base for rewriting a database model as a recursive copy. Each Visit method
 * rebuilds its node from the visited results of its children, so a subclass overrides only the
 * node kinds it changes and inherits the walk for the rest. Objects lead to property bags, bags
 * lead to properties, and properties lead on to strings, arrays, bags, single objects or object
 * lists.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model;

public abstract class DatabaseVisitor
{
    public virtual Database VisitDatabase(Database database) => database with
    {
        Objects = VisitObjectList(database.Objects)
    };

    protected virtual IDatabaseObjectList VisitObjectList(IDatabaseObjectList databaseObjects) =>
        new DatabaseObjectList(databaseObjects.Select(VisitDatabaseObject).ToList());

    protected virtual DatabaseObject VisitDatabaseObject(DatabaseObject databaseObject) => databaseObject with
    {
        Properties = VisitPropertyBag(databaseObject.Properties)
    };

    /// <summary>
    /// ToDictionary throws if an overridden VisitProperty maps two properties to the same name.
    /// </summary>
    protected virtual IPropertyDictionary VisitPropertyBag(IPropertyDictionary databaseObjectProperties) =>
        new PropertyDictionary(
            databaseObjectProperties.Select(x => VisitProperty(x.Key, x.Value))
                .ToDictionary(x => x.name, x => x.value));

    /// <summary>
    /// This name-aware hook lets a subclass rename a property or react to its name. By default it
    /// keeps the name and visits only the value.
    /// </summary>
    protected virtual (PropertyName name, Property value) VisitProperty(PropertyName name, Property value) =>
        (name, VisitProperty(value));

    protected virtual Property VisitProperty(Property value)
    {
        // Any property type without a case here throws, so a new Property subtype needs its own
        // case.
        return value switch
        {
            StringProperty ap => VisitString(ap.String).AsProperty(),
            PropertyArray array => new PropertyArray(VisitArray(array.Array)),
            PropertyBag propertyBag => new PropertyBag(VisitPropertyBag(propertyBag.Properties)),
            DatabaseObjectProperty dbObj => new DatabaseObjectProperty(VisitDatabaseObject(dbObj.DatabaseObject)),
            DatabaseObjectListProperty objList =>
                new DatabaseObjectListProperty(VisitObjectList(objList.Objects)),
            _ => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Unhandled property type " + value.GetType().Name)),
        };
    }

    protected virtual string VisitString(string value) => value;
    private IReadOnlyList<Property> VisitArray(IReadOnlyList<Property> value) =>
        value.Select(VisitProperty).ToList();
}

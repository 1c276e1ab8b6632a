/*
 * Base for rewriting a Database tree. VisitDatabase walks from the object list into each object,
 * its property dictionary and each property, and a type switch dispatches to nested bags, arrays,
 * objects, object lists, row data or strings. Every step builds new values instead of changing the
 * input. Overrides can replace a value, or return null to drop an object or property from its
 * container.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Model;

public abstract class DatabaseVisitor
{
    public virtual Database VisitDatabase(Database database)
    {
        return database with{Objects = VisitObjectList(database.Objects)};
    }

    protected virtual IDatabaseObjectList VisitObjectList(IDatabaseObjectList databaseObjects)
    {
        // Objects whose visit returns null are removed from the rebuilt list, so the result can be
        // shorter than the input.
        return new DatabaseObjectList(databaseObjects
            .Select(VisitDatabaseObject)
            .Where(x => x != null)
            .Select(x => x!).ToList());
    }

    protected virtual DatabaseObject? VisitDatabaseObject(DatabaseObject databaseObject)
    {
        return databaseObject with
        {
            Properties = VisitPropertyBag(databaseObject.Properties)
        };
    }

    protected virtual IReadOnlyDictionary<PropertyName, Property> VisitPropertyBag(
        IReadOnlyDictionary<PropertyName, Property> databaseObjectProperties)
    {
        // An override of VisitProperty(name, value) can rename a property. ToDictionary then
        // throws if two properties end up with the same name.
        return databaseObjectProperties
            .Select(x => VisitProperty(x.Key, x.Value))
            .Where(x => x != null)
            .Select(x => x!.Value)
            .ToDictionary(x => x.Item1, x => x.Item2);
    }

    protected virtual RowData? VisitData(RowData data)
    {
        return data;
    }

    protected virtual (PropertyName, Property)? VisitProperty(PropertyName name, Property value)
    {
        var newValue = VisitProperty(value);
        // Keeps the original name and drops the whole entry when the value visit returns null.
        return newValue == null ? null : (name, newValue);
    }

    protected virtual Property? VisitProperty(Property value)
    {
        switch (value)
        {
            // String and array results are always non-null here, so only object and data
            // properties can be dropped by the default dispatch.
            case StringProperty stringProperty:
                return VisitString(stringProperty.String).AsProperty();
            case PropertyArray arrayProperty:
                return new PropertyArray(VisitArray(arrayProperty.Array));
            case PropertyBag propertyBagProperty:
                return new PropertyBag(VisitPropertyBag(propertyBagProperty.Properties));
            case DatabaseObjectProperty databaseObjectProperty:
            {
                var x = VisitDatabaseObject(databaseObjectProperty.DatabaseObject);
                return x == null ? null : new DatabaseObjectProperty(x);
            }
            case DatabaseObjectListProperty databaseObjectListProperty:
                return new DatabaseObjectListProperty(VisitObjectList(databaseObjectListProperty.Objects));
            case DataProperty dataProperty:
            {
                var newValue = VisitData(dataProperty.Data);
                return newValue == null ? null : new DataProperty(newValue.Value);
            }

            default:
                // Any property subclass without a case here fails loudly instead of being copied
                // through unvisited.
                throw RgcAssertions.UnhandledException(
					SensitiveString.KnownSafe("Unhandled property type " + value.GetType().Name));
        }
    }

    protected virtual string VisitString(string value)
    {
        return value;
    }

    private IReadOnlyList<Property> VisitArray(IReadOnlyList<Property> value)
    {
        // Uses the single-argument VisitProperty overload. Elements visited to null are removed,
        // so the array can shrink.
        return value.Select(VisitProperty).Where(x => x != null).Select(x => x!).ToList();
    }
}

/*
 * Gathers every child object reachable from a database object's top-level properties, grouped by
 * property name, so callers can treat single-object and list properties alike. Properties of other
 * kinds are skipped, and nested property bags are not searched.
 */
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model;

public static class DatabaseObjectExtensions
{
    public static IReadOnlyDictionary<PropertyName, IDatabaseObjectList> SubObjectCollections(this DatabaseObject databaseObject)
    {
        var collections = new Dictionary<PropertyName, IDatabaseObjectList>();
        foreach (var property in databaseObject.Properties)
        {
            switch (property.Value)
            {
                case DatabaseObjectListProperty oneOrMoreArrays:
                    collections.Add(property.Key, oneOrMoreArrays.Objects);
                    break;
                case DatabaseObjectProperty singleObjectProperty:
                    // A single child object is wrapped in a one-element list.
                    collections.Add(property.Key, new DatabaseObjectList(new []{ singleObjectProperty.DatabaseObject}));
                    break;
            }
        }
        return collections;
    }
}

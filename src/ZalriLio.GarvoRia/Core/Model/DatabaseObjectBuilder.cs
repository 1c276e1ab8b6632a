/*
 * Collects the properties and named child-object collections of one database object, then turns
 * them into an immutable DatabaseObject through Build or an implicit conversion. Plain properties
 * go straight into one dictionary. Child collections are kept apart until Build adds each one as a
 * list property. Because the builder is enumerable and has a two-argument Add, it can be filled
 * with collection-initializer syntax.
 */
using System.Collections;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Core.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model;

public class DatabaseObjectBuilder : IEnumerable<KeyValuePair<PropertyName, Property>>
{
    /// <summary>
    /// Child objects keyed by property name. Repeated WithCollection calls on the same name append
    /// to the existing collection rather than replace it.
    /// </summary>
    private readonly Dictionary<PropertyName, DatabaseObject[]> _childCollections = new();
    private readonly Dictionary<PropertyName, Property> _properties = new();
    public DatabaseObjectBuilder(string objectType, params string[] fullName) : this(new ObjectType(objectType), new ObjectName(fullName))
    {
    }
    
    public DatabaseObjectBuilder(ObjectType objectType, ObjectName name)
    {
        ObjectType = objectType;
        Name = name;
    }

    public ObjectType ObjectType { get; }
    public ObjectName Name { get; }

    public Property this[PropertyName property]
    {
        get => _properties[property];
        set => _properties[property] = value;
    }

    public IEnumerator<KeyValuePair<PropertyName, Property>> GetEnumerator() => _properties.GetEnumerator();

    /// <summary>
    /// Each conversion runs Build, so it follows the same duplicate-name rule.
    /// </summary>
    public static implicit operator DatabaseObject(DatabaseObjectBuilder builder) => builder.Build();
        
    /// <summary>
    /// Dictionary.Add throws on a duplicate name, so each property can be added this way only once,
    /// whereas the indexer setter overwrites.
    /// </summary>
    public void Add(PropertyName name, Property value) => _properties.Add(name, value);
    public DatabaseObjectBuilder WithProperty(PropertyName name, Property value)
    {
        Add(name, value);
        return this;
    }
    
    public DatabaseObjectBuilder WithCollection(PropertyName name, params DatabaseObject[] objects)
    {
        if (!_childCollections.ContainsKey(name))
        {
            _childCollections.Add(name, Array.Empty<DatabaseObject>());
        }
        // Each call builds a new array. For example, calls with two objects and then three leave
        // one five-element array, in call order.
        _childCollections[name] = _childCollections[name].Concat(objects).ToArray();
        return this;
    }
    
    public DatabaseObjectBuilder WithArray(PropertyName name, params Property[] values)
    {
        Add(name, values.AsProperty());
        return this;
    }

    public DatabaseObjectBuilder WithPropertyBag(PropertyName name,
        IDictionary<PropertyName, Property> dictionary)
    {
        Add(name, new PropertyBag(new PropertyDictionary(dictionary)));
        return this;
    }

    public DatabaseObject Build()
    {
        // Collections are copied into _properties with Add, so a collection name must not also be
        // used for a plain property.
        foreach (var (name, collection) in _childCollections)
        {
            this.Add(name, new DatabaseObjectList(collection.ToArray()).AsProperty());
        }
        return new(new ObjectReference(ObjectType, Name), new PropertyDictionary(_properties));
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

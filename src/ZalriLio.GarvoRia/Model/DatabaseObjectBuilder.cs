/*
 * Builds a DatabaseObject step by step. Named properties go into one dictionary, and child object
 * collections are gathered in a second dictionary until Build merges them in as list properties.
 * IEnumerable plus the public Add method let callers fill a builder with collection-initializer
 * syntax. The With methods return the same instance so calls can be chained. The implicit
 * conversion lets a builder be passed wherever a DatabaseObject is expected.
 */
using System.Collections;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Model;

public class DatabaseObjectBuilder(ObjectType objectType, ObjectName name): IEnumerable<KeyValuePair<PropertyName, Property>>
{
    /// <summary>
    /// Children are kept apart so that repeated WithCollection calls for one name can accumulate
    /// before Build turns them into a single property.
    /// </summary>
    private readonly Dictionary<PropertyName, DatabaseObject[]> _childCollections = new();
    private readonly Dictionary<PropertyName, Property> _properties = new();
    public ObjectType ObjectType => objectType;

    public ObjectName Name => name;

    public Property this[PropertyName property]
    {
        get => _properties[property];
        // The setter overwrites an existing entry, whereas Add throws on a duplicate name.
        set => _properties[property] = value;
    }

    public IEnumerator<KeyValuePair<PropertyName, Property>> GetEnumerator()
    {
        return _properties.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public DatabaseObjectBuilder(string objectType, params string[] fullName)
        :this(new ObjectType(objectType), new ObjectName(fullName))
    {
    }

    /// <summary>
    /// Each conversion runs Build, so converting the same builder twice repeats the merge of child
    /// collections into the shared property dictionary.
    /// </summary>
    public static implicit operator DatabaseObject(DatabaseObjectBuilder builder) =>
        builder.Build();


    public void Add(PropertyName name, Property value)
    {
        // Dictionary.Add throws ArgumentException if the name is already present. This applies to
        // every With method that routes through here.
        _properties.Add(name, value);
    }

    public DatabaseObjectBuilder WithProperty(PropertyName name, Property value)
    {
        Add(name, value);
        return this;
    }

    public DatabaseObjectBuilder WithCollection(PropertyName name, params DatabaseObject[] objects)
    {
        if (!_childCollections.ContainsKey(name))
            _childCollections.Add(name, []);

        // Appends rather than replaces. For example, a call with 2 objects followed by a call with
        // 3 objects under the same name leaves 5 objects, in call order.
        _childCollections[name] = _childCollections[name].Concat(objects).ToArray();
        return this;
    }

    public DatabaseObjectBuilder WithArray(PropertyName name, params Property[] values)
    {
        Add(name, values.AsProperty());
        return this;
    }

    public DatabaseObjectBuilder WithPropertyBag(PropertyName name, IReadOnlyDictionary<PropertyName,Property> dictionary)
    {
        Add(name, new PropertyBag(dictionary));
        return this;
    }

    public DatabaseObject Build()
    {
        // Each collection is added with Add into the same dictionary as plain properties. A
        // collection name that is also used as a property, or a second Build, therefore throws on
        // the duplicate key.
        foreach (var (key, values) in _childCollections)
        {
            Add(key, new DatabaseObjectList(values.ToArray()).AsProperty());
        }

        return new DatabaseObject(new ObjectReference(ObjectType, Name), _properties);
    }

    public DatabaseObjectBuilder WithOptionalProperty(PropertyName name, bool include, Property value)
    {
        if (include)
            Add(name, value);

        return this;
    }

    public DatabaseObjectBuilder WithPropertyIfNotNull(PropertyName name, Property? value)
    {
        // When value is null, the null-forgiving argument is passed but never stored, because
        // include is false.
        return WithOptionalProperty(name, value != null, value!);
    }

    public DatabaseObjectBuilder WithPropertyIfNotDefault(PropertyName name, Property value, Property defaultValue)
    {
        // Uses Equals on the value, so the property is skipped only when it compares equal to the
        // default. For example, "dbo" against a default of "dbo" adds nothing.
        return WithOptionalProperty(name, !value.Equals(defaultValue), value);
    }

    public DatabaseObjectBuilder WithPropertyIfNotDefault(PropertyName name, string value, string defaultValue)
    {
        return WithPropertyIfNotDefault(name, value.AsProperty(), defaultValue.AsProperty());
    }

    public DatabaseObjectBuilder WithArrayIfNotNull(PropertyName name, Property[]? values)
    {
        if (values != null)
            Add(name, values.AsProperty());

        return this;
    }

    public DatabaseObjectBuilder WithData(PropertyName name, RowData rows)
    {
        return WithProperty(name, new DataProperty(rows));
    }

    public DatabaseObjectBuilder WithDataIfNotNull(RowData? rows)
    {
        if (rows != null)
            Add("data", new DataProperty(rows.Value));

        return this;
    }
}

public static class DatabaseObjectExtensions
{
    /// <summary>
    /// Returns only properties that hold objects: list properties as they are, and single-object
    /// properties wrapped in a one-element list. All other property kinds are left out.
    /// </summary>
    public static IReadOnlyDictionary<PropertyName, IDatabaseObjectList> SubObjectCollections(this DatabaseObject databaseObject)
    {
        var collections = new Dictionary<PropertyName, IDatabaseObjectList>();
        foreach (var (name, value) in databaseObject.Properties)
        {
            if (value is DatabaseObjectListProperty databaseObjectListProperty)
            {
                collections.Add(name, databaseObjectListProperty.Objects);
                continue;
            }

            if (value is DatabaseObjectProperty databaseObjectProperty)
            {
                collections.Add(name, new DatabaseObjectList([databaseObjectProperty.DatabaseObject]));
            }
        }

        return collections;
    }
}

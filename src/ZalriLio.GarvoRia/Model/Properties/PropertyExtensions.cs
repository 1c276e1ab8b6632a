/*
 * Converts raw values into Property wrappers and checks Property values back out of them. The
 * AsProperty overloads wrap values. Each As accessor pattern-matches on the expected Property
 * subclass and returns its content. On a mismatch it throws through
 * RgcAssertions.UnhandledException with a message built by Message. The list accessors call
 * AsArray and then convert every element, so a single element of the wrong kind makes the whole
 * call throw.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Model.Properties;

public static class PropertyExtensions
{
    public static DatabaseObjectListProperty AsProperty(this Model.DatabaseObjectList val) => new(val);

    public static DatabaseObjectProperty AsProperty(this DatabaseObject val) => new(val);

    public static PropertyArray AsProperty(this Property[] val) => new(val);

    /// <summary>
    /// Each string is wrapped on its own. ToArray&lt;Property&gt; types the result as Property[] so
    /// that the Property[] overload builds the PropertyArray.
    /// </summary>
    public static PropertyArray AsProperty(this string[] val)
        => val.Select(x => x.AsProperty()).ToArray<Property>().AsProperty();

    public static string AsString(this Property property)
        => property is not StringProperty stringProperty
            ? throw RgcAssertions.UnhandledException(Message(property, "a string")) : stringProperty.String;

    public static IReadOnlyList<Property> AsArray(this Property property)
        => property is not PropertyArray arrayProperty
            ? throw RgcAssertions.UnhandledException(Message(property, "an array")) : arrayProperty.Array;

    public static IReadOnlyList<string> AsStringArray(this Property property)
        => property.AsArray().Select(x => x.AsString()).ToArray();

    public static IReadOnlyList<ObjectName> AsNameArray(this Property property)
        => property.AsArray().Select(x => x.AsObjectName()).ToArray();

    public static IReadOnlyDictionary<PropertyName, Property> AsPropertyDictionary(this Property property)
        => property.AsPropertyBag().Properties;

    public static PropertyBag AsPropertyBag(this Property property)
        => property as PropertyBag ?? throw RgcAssertions.UnhandledException(Message(property, "a property bag"));

    public static IReadOnlyList<PropertyBag> AsPropertyBagArray(this Property property)
        => property.AsArray().Select(x => x.AsPropertyBag()).ToArray();

    /// <summary>
    /// The name is parsed from the string's text, so any rejection comes from ObjectNameParser
    /// rather than from the type check.
    /// </summary>
    public static ObjectName AsObjectName(this Property property)
        => property is not StringProperty stringProperty
            ? throw RgcAssertions.UnhandledException(Message(property, "an object name"))
            : ObjectNameParser.Parse(stringProperty.String);

    public static DatabaseObject AsDatabaseObject(this Property property)
        => property is not DatabaseObjectProperty objectProperty
            ? throw RgcAssertions.UnhandledException(Message(property, "a database object"))
            : objectProperty.DatabaseObject;

    /// <summary>
    /// An empty PropertyArray is accepted as an empty object list. An array holding any elements
    /// still throws here, even if those elements are database objects.
    /// </summary>
    public static IDatabaseObjectList AsDatabaseObjectList(this Property property)
        => property switch
        {
            DatabaseObjectListProperty dblist => dblist.Objects,
            PropertyArray { Array.Count: 0 } arrayProperty => new DatabaseObjectList([]),
            _ => throw RgcAssertions.UnhandledException(Message(property, "a database object list"))
        };

    public static DataProperty AsDataProperty(this Property property)
        => property as DataProperty ?? throw RgcAssertions.UnhandledException(Message(property, "a data property"));

    /// <summary>
    /// Only type names go into the text, which is why it is marked known safe. For example, a
    /// StringProperty passed to AsArray gives "Property is a StringProperty not an array", and a
    /// null property is reported as "null".
    /// </summary>
    private static SensitiveString Message(Property property, string unexpectedType)
    {
        return SensitiveString.KnownSafe("Property is a " + (property?.GetType().Name ?? "null") + " not " + unexpectedType);
    }
}

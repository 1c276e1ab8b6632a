/*
 * Converts between raw values and Property wrappers. The AsProperty overloads wrap arrays and
 * object lists, and the As accessors unwrap a property to the expected kind. Each accessor checks
 * the runtime type and throws an unhandled assertion built by Message when the type does not
 * match. A mismatch therefore surfaces at the call site instead of as a cast error later. The
 * array accessors build on AsArray and convert element by element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model.Properties
{
    public static class PropertyExtensions
    {
        public static DatabaseObjectListProperty AsProperty(this DatabaseObjectList val)
        {
            return new DatabaseObjectListProperty(val);
        }
        public static PropertyArray AsProperty(this Property[] val)
        {
            return new PropertyArray(val);
        }
        public static PropertyArray AsProperty(this string[] val)
        {
            // Each string goes through its own AsProperty conversion before the results are
            // wrapped in a PropertyArray.
            return val.Select(x => x.AsProperty()).ToArray().AsProperty();
        }

        public static string AsString(this Property property)
        {
            // A null property also fails this type test and throws, with a message that names null
            // as the type.
            if (property is not StringProperty prop)
            {
                throw RgcAssertions.UnhandledException(Message(property, "a string"));
            }
            return prop.String;
        }
        public static IReadOnlyList<Property> AsArray(this Property property)
        {
            if (property is not PropertyArray prop)
            {
                throw RgcAssertions.UnhandledException(Message(property, "an array"));
            }
            return prop.Array;
        }
        public static IReadOnlyList<string> AsStringArray(this Property property)
        {
            // The first element that is not a string throws, so no partial list is returned.
            return property.AsArray().Select(x => x.AsString()).ToArray();
        }
        public static IReadOnlyList<ObjectName> AsNameArray(this Property property)
        {
            return property.AsArray().Select(x => x.AsObjectName()).ToArray();
        }
        public static IPropertyDictionary AsPropertyBag(this Property property)
        {
            if (property is not PropertyBag prop)
            {
                throw RgcAssertions.UnhandledException(Message(property, "a property bag"));
            }
            return prop.Properties;
        }
        public static ObjectName AsObjectName(this Property property)
        {
            if (property is not StringProperty prop)
            {
                throw RgcAssertions.UnhandledException(Message(property, "an object name"));
            }

            // A malformed name makes the parser throw, and an empty string gives a name with no
            // parts.
            return ObjectNameParser.Parse(prop.String);
        }
        public static DatabaseObject AsDatabaseObject(this Property property)
        {
            if (property is not DatabaseObjectProperty prop)
            {
                throw RgcAssertions.UnhandledException(Message(property, "a database object"));
            }
            return prop.DatabaseObject;
        }
        public static IDatabaseObjectList AsDatabaseObjectList(this Property property)
        {
            // An empty PropertyArray is also accepted and becomes a new empty DatabaseObjectList,
            // while a non-empty array still throws.
            return property switch
            {
                DatabaseObjectListProperty dbObjectList => dbObjectList.Objects,
                PropertyArray arr when arr.Array.Count == 0 => new DatabaseObjectList(Array.Empty<DatabaseObject>()),
                _ => throw RgcAssertions.UnhandledException(Message(property, "a database object list"))
            };
        }

        private static SensitiveString Message(Property property, string unexpectedType)
        {
            // For example, a StringProperty passed to AsArray gives "Property is a StringProperty
            // not an array".
            return SensitiveString.KnownSafe($"Property is a {property?.GetType().Name ?? "null"} not {unexpectedType}");
        }
    }
}

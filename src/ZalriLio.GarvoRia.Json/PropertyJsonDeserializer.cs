/*
 * Turns JSON into the property model by recursing on the value kind. Objects become a PropertyBag,
 * or a DatabaseObjectProperty when they carry both "objectType" and "fullName". Arrays become a
 * PropertyArray, or a DatabaseObjectListProperty when every item is a database object. Strings
 * become a StringProperty, and an object under the key "data" is read as row data instead.
 * Numbers, booleans and null are rejected, so every leaf in accepted input is a string.
 */
using System.Text.Json;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using StringProperty = ZalriLio.GarvoRia.Api.Model.Properties.StringProperty;

namespace ZalriLio.GarvoRia.Json;

public static class PropertyJsonDeserializer
{
    /// <summary>
    /// These two keys are taken as the object's identity and are never added to its properties
    /// dictionary.
    /// </summary>
    const string ObjectTypeString = "objectType";
    const string FullNameString = "fullName";

    public static Property PropertyFromJson(string json)
        => PropertyFromJson(JsonDocument.Parse(json).RootElement, "<root>");

    public static Property PropertyFromJson(
        JsonElement json,
        string propertyName,
        IEnumerable<string>? allProperties = null
    )
    {
        // The message names the JSON kind and the property. When sibling names are passed, it
        // lists them too: a number under "size" in {"size":1,"name":"x"} reports Number plus
        // [size, name].
        var getErrorMessage = new Lazy<SensitiveString>(SensitiveString.KnownSafe(allProperties is not null
            ? $"Unsupported kind of JSON value \"{json.ValueKind}\" in property \"{propertyName}\". "
              + $"All expected properties: [{string.Join(", ", allProperties)}]"
            : $"Unsupported kind of JSON value \"{json.ValueKind}\" in property \"{propertyName}\""
        ));
        Property property;
        switch (json.ValueKind)
        {
            case JsonValueKind.Object:
                // Only the key name decides this, at any depth. The object must then hold
                // "columns" and "rows" arrays of strings, which is the shape
                // PropertyJsonSerializer writes for a DataProperty.
                property = propertyName == "data" ? DataPropertyFromJson(json) : PropertyFromJsonObject(json);
                break;
            case JsonValueKind.Array:
                property = PropertyFromJsonArray(json, propertyName);
                break;
            case JsonValueKind.String:
                property = StringProperty(json);
                break;
            default: throw RgcAssertions.UnhandledException(getErrorMessage.Value);
        }

        return property;
    }

    static Property DataPropertyFromJson(JsonElement json)
    {
        var columns = json.GetProperty("columns").EnumerateArray().Select(x => x.GetString()).ToArray();
        var rows = json.GetProperty("rows").EnumerateArray().Select(x => x.GetString()).ToArray();
        return new DataProperty(new RowData(columns, rows));
    }

    static Property PropertyFromJsonObject(JsonElement json)
    {
        string? objectType = null;
        ObjectName? objectName = null;
        var properties = new Dictionary<PropertyName, Property>();
        var jsonObject = json.EnumerateObject();
        foreach (var entry in jsonObject)
        {
            if (entry.NameEquals(ObjectTypeString))
            {
                objectType = ParseObjectType(entry.Name, entry);
            }
            else if (entry.NameEquals(FullNameString))
            {
                objectName = ParseObjectName(entry.Name, entry);
            }
            else
            {
                var property = PropertyFromJson(
                    entry.Value,
                    entry.Name,
                    jsonObject.Select(x => x.Name)
                );
                properties.Add(entry.Name, property);
            }
        }

        // If only one of the two identity keys is present, the result is a plain PropertyBag and
        // that key's value is dropped.
        if (objectType is not null && objectName is not null)
        {
            return new DatabaseObjectProperty(
                new DatabaseObject(new ObjectReference(new ObjectType(objectType), objectName), properties)
            );
        }

        return new PropertyBag(properties);
    }

    static ObjectName ParseObjectName(string jsonElementName, JsonProperty entry)
    {
        if (entry.Value.ValueKind != JsonValueKind.String)
        {
            var message = SensitiveString.From($"JSON element \"{jsonElementName}\" has type {entry.Value.ValueKind} but it should be a string");
            throw RgcAssertions.UnhandledException(message);
        }

        return ObjectNameParser.Parse(entry.Value.GetString()!);
    }

    static string ParseObjectType(string jsonElementName, JsonProperty entry)
    {
        if (entry.Value.ValueKind != JsonValueKind.String)
        {
            var message = SensitiveString.From($"JSON element \"{jsonElementName}\" has type {entry.Value.ValueKind} but it should be a string");
            throw RgcAssertions.UnhandledException(message);
        }

        return entry.Value.GetString()!;
    }

    static Property PropertyFromJsonArray(JsonElement json, string arrayName)
    {
        var array = json.EnumerateArray();
        // Each item is labelled with the array name plus "[]", so a bad item inside "columns" is
        // reported as "columns[]".
        var items = array.Select(x => PropertyFromJson(x, arrayName + "[]")).ToList();
        // The Any() check keeps an empty array as an empty PropertyArray, because All() is true
        // when there are no items. A mix of objects and other values also stays a PropertyArray.
        if (items.Any() && items.All(element => element is DatabaseObjectProperty))
        {
            return new DatabaseObjectListProperty(
                new DatabaseObjectList(items.Map(element => element.AsDatabaseObject()))
            );
        }

        return new PropertyArray(items);
    }

    static StringProperty StringProperty(JsonElement json) => new(json.GetString()!);
}

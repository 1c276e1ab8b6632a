/*
 * Writes the property model back to JSON, mirroring PropertyJsonDeserializer. A type switch in the
 * public ToJson sends each Property kind to a private overload, which writes objects or arrays and
 * recurses into nested properties through that same switch. Database objects are written with
 * "objectType" and "fullName" first, so they read back as objects. A DataProperty is written as
 * "columns" and "rows" string arrays. A second entry point renders a whole property dictionary as
 * an indented JSON string.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using StringProperty = ZalriLio.GarvoRia.Api.Model.Properties.StringProperty;

namespace ZalriLio.GarvoRia.Json;

public static class PropertyJsonSerializer
{
    public static void ToJson(Property property, Utf8JsonWriter writer)
    {
        switch (property)
        {
            case StringProperty stringProperty: ToJson(stringProperty, writer); break;
            case DatabaseObjectProperty objectProperty:
                RgcAssertions.FailIf(objectProperty.DatabaseObject is null,
                    SensitiveString.KnownSafe("unexpected null in object property"));
                ToJson(objectProperty.DatabaseObject, writer);
                break;
            case DatabaseObjectListProperty objectListProperty:
                RgcAssertions.FailIf(objectListProperty is null,
                    SensitiveString.KnownSafe("unexpected null in object list property"));
                ToJson(objectListProperty.Objects, writer);
                break;
            case PropertyBag bag: ToJson(bag, writer); break;
            case PropertyArray propertyArray: ToJson(propertyArray, writer); break;
            case DataProperty dataProperty: ToJson(writer, dataProperty); break;
            default:
                // Any other Property subtype, or a null property, ends here. The message carries
                // the runtime type name, or "<null>".
                throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe(
                    $"Unknown property type encountered: {property?.GetType().FullName ?? "<null>"}"));
        }
    }

    public static string ToJsonString(IReadOnlyDictionary<PropertyName, Property> propertyDictionary)
    {
        using var stream = new MemoryStream();
        using var writer = new Utf8JsonWriter(stream,
            new JsonWriterOptions
            {
                Indented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            });
        writer.WriteStartObject();
        // Keys are written in the dictionary's enumeration order, without sorting.
        foreach (var (propertyName, property) in propertyDictionary)
        {
            writer.WritePropertyName(propertyName.Name);
            ToJson(property, writer);
        }

        writer.WriteEndObject();
        // Bytes stay buffered in the writer until this flush, so the stream would be incomplete
        // without it.
        writer.Flush();
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    static void ToJson(StringProperty property, Utf8JsonWriter writer) => writer.WriteStringValue(property.String);

    static void ToJson(IDatabaseObjectList list, Utf8JsonWriter writer)
    {
        writer.WriteStartArray();
        foreach (var databaseObject in list) ToJson(databaseObject, writer);

        writer.WriteEndArray();
    }

    static void ToJson(PropertyArray propertyArray, Utf8JsonWriter writer)
    {
        writer.WriteStartArray();
        foreach (var property in propertyArray.Array) ToJson(property, writer);

        writer.WriteEndArray();
    }

    static void ToJson(Utf8JsonWriter writer, DataProperty dataProperty)
    {
        writer.WriteStartObject();
        writer.WritePropertyName("columns");
        writer.WriteStartArray();
        foreach (var column in dataProperty.Data.ColumnNames) writer.WriteStringValue(column);

        writer.WriteEndArray();
        writer.WritePropertyName("rows");
        writer.WriteStartArray();
        // Rows are written as one flat array of cells, which is how DataPropertyFromJson reads
        // them back into RowData.
        foreach (var cell in dataProperty.Data.InternalData) writer.WriteStringValue(cell);

        writer.WriteEndArray();
        writer.WriteEndObject();
    }

    static void ToJson(PropertyBag bag, Utf8JsonWriter writer)
    {
        writer.WriteStartObject();
        foreach (var (propertyName, property) in bag.Properties)
        {
            writer.WritePropertyName(propertyName.Name);
            ToJson(property, writer);
        }

        writer.WriteEndObject();
    }

    static void ToJson(DatabaseObject databaseObject, Utf8JsonWriter writer)
    {
        writer.WriteStartObject();
        writer.WriteString("objectType", databaseObject.ObjectType.Type);
        // Only the last part of FullName is written, in escaped form. PropertyJsonDeserializer
        // passes this value to ObjectNameParser on read.
        writer.WriteString("fullName", databaseObject.FullName.Last().ToEscapedString());
        // Properties are written after the two identity keys. A property named "objectType" or
        // "fullName" would be read back as identity rather than as a property.
        foreach (var (propertyName, property) in databaseObject.Properties)
        {
            writer.WritePropertyName(propertyName.Name);
            RgcAssertions.FailIf(property is null, SensitiveString.From($"unexpected null value for property {propertyName.Name}"));
            ToJson(property, writer);
        }

        writer.WriteEndObject();
    }
}

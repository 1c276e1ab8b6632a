/*
 * Writes a Database as a JSON object with the same three keys that DatabaseJsonDeserializer reads,
 * and hands the property and object values to PropertyJsonSerializer.
 */
using System.Text;
using System.Text.Json;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Json;

public class DatabaseJsonSerializer(Utf8JsonWriter writer)
{
    public static string ToJsonString(Database database, bool indented)
    {
        using var stream = new MemoryStream();
        using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = indented });

        var serializer = new DatabaseJsonSerializer(writer);
        serializer.WriteJson(database);
        // The writer buffers its output, so it must be flushed before the stream's bytes are read.
        writer.Flush();
        // Indented output gets a trailing platform newline; compact output gets none.
        var suffix = indented ? Environment.NewLine : string.Empty;
        return Encoding.UTF8.GetString(stream.ToArray()) + suffix;
    }

    void WriteJson(Database database)
    {
        writer.WriteStartObject();
        writer.WriteString("database-engine", database.EngineName.JdbcString);
        writer.WritePropertyName("database-properties");
        PropertyJsonSerializer.ToJson(new PropertyBag(database.DatabaseLevelProperties), writer);
        writer.WritePropertyName("objects");
        PropertyJsonSerializer.ToJson(new DatabaseObjectListProperty(database.Objects), writer);
        writer.WriteEndObject();
    }
}

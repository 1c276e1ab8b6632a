/*
 * Reads a database description from a JSON stream. The top-level object must carry a string
 * "database-engine" and may also carry "database-properties" and "objects", both decoded through
 * PropertyJsonDeserializer. Any other top-level key is skipped. The Database is built only after
 * the whole object has been walked.
 */
using System.Text;
using System.Text.Json;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Json;

public static class DatabaseJsonDeserializer
{
    public static Database DatabaseFromJson(Stream stream)
    {
        // The document is disposed when this method returns, so turning its elements into domain
        // objects has to finish inside this call.
        using var doc = JsonDocument.Parse(stream);
        return DatabaseFromJson(doc.RootElement);
    }

    static Database DatabaseFromJson(JsonElement json)
    {
        string? engine = null;
        IReadOnlyDictionary<PropertyName, Property>? properties = null;
        var objects = new List<DatabaseObject>();
        foreach (JsonProperty entry in json.EnumerateObject())
        {
            if (entry.NameEquals("database-engine") && entry.Value.GetString() != null)
            {
                engine = entry.Value.GetString();
            }
            else if (entry.NameEquals("database-properties"))
            {
                properties = PropertyJsonDeserializer.PropertyFromJson(entry.Value, entry.Name)
                    .AsPropertyDictionary();
            }
            else if (entry.NameEquals("objects"))
            {
                var property = PropertyJsonDeserializer.PropertyFromJson(entry.Value, entry.Name);
                switch (property)
                {
                    // PropertyJsonDeserializer never turns an empty JSON array into a
                    // DatabaseObjectListProperty, so "objects": [] arrives as an empty
                    // PropertyArray and adds nothing.
                    case PropertyArray { Array.Count: 0 }: break;
                    case DatabaseObjectListProperty objectList:
                        // AddRange appends rather than replaces, so a repeated "objects" key adds
                        // its objects to those already read.
                        objects.AddRange(objectList.Objects);
                        break;
                    default: throw RgcException.New($"Failed to handle objects property: {property}");
                }
            }
        }

        if (engine is null) throw RgcException.New($"Database engine name not recognised: {engine}");

        // When "database-properties" is absent, the database gets an empty dictionary.
        return new Database(new EngineName(engine),
            properties ?? new Dictionary<PropertyName, Property>(),
            new DatabaseObjectList(objects));
    }
}

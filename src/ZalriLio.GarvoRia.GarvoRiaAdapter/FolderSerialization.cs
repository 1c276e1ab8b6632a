/*
 * Converts between a Database and model.json. Writing serializes the database with its object list
 * emptied and then adds a model-format key to the JSON. Reading parses the same text twice: once
 * into a Database, and once to pick out that key.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Json;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    /// <summary>
    /// Reads and writes a scripts folder's model.json: the database without its objects, plus the
    /// name of the format its object files are written in.
    /// </summary>
    public static class FolderSerialization
    {
        public const string ModelFileName = "model.json";
        const string ModelFormatKey = "model-format";

        public static FileContents ToModelJsonString(Database database, string modelFormat)
        {
            var json = DatabaseJsonSerializer.ToJsonString(database with { Objects = DatabaseObjectList.Empty }, indented: true);
            var node = JsonNode.Parse(json)!.AsObject();
            node[ModelFormatKey] = modelFormat;
            // The JSON is serialized again with indentation after the key is added, and a trailing
            // newline is appended.
            return new FileContents(node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) + Environment.NewLine);
        }

        public static (Database database, string? modelFormat) FromModelJsonString(FileContents modelJson)
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(modelJson.Contents));
            var database = DatabaseJsonDeserializer.DatabaseFromJson(stream);
            // This is null when the key is absent, so a model.json without it still loads.
            var modelFormat = JsonNode.Parse(modelJson.Contents)?[ModelFormatKey]?.GetValue<string>();
            return (database, modelFormat);
        }
    }
}

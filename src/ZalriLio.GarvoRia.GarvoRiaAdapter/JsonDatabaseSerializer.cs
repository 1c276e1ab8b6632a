/*
 * Reads and writes database models as JSON, either as a whole database in one file or, through
 * overrides used by the base class, as per-file object lists. Whole-database loads rebuild object
 * references so that they include parent objects.
 */
using System.Text.Json;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Json;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public class JsonDatabaseSerializer : DatabaseSerializerBase
    {
        public JsonDatabaseSerializer(IObjectToFilenameMapper folderFilenameMapper) : base(folderFilenameMapper)
        {
        }

        public override string Name => "json";

        public override Database DatabaseFromFile(FileContents file)
        {
            // The text is re-encoded as UTF-8 bytes because the deserializer reads from a stream.
            using var json = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(file.Contents));
            var databaseFromJson = DatabaseJsonDeserializer.DatabaseFromJson(json);
            return DatabaseObjectParentHelpers.FixUpObjectReferencesToIncludeParentObjects(databaseFromJson);
        }

        public override FileContents DatabaseToFile(Database database, GenericOptions serializerOptions)
        {
            // serializerOptions is not consulted; the output is always compact, unindented JSON.
            var json = DatabaseJsonSerializer.ToJsonString(database, indented: false);
            return new FileContents(json);
        }

        protected override FileContents ObjectsToFile(DatabaseObjectList orderedObjects)
        {
            var propertyDictionary = new PropertyDictionary(
                new Dictionary<PropertyName, Property>
                {
                    { "objects", new DatabaseObjectListProperty(orderedObjects) }
                });
            // The object list is wrapped under a single "objects" key, and the text ends with a
            // newline.
            var jsonFileContents = PropertyJsonSerializer.ToJsonString(propertyDictionary) + Environment.NewLine;
            return new FileContents(jsonFileContents);
        }

        protected override IDatabaseObjectList GetObjectsFromFile(FileContents rgmFileContents)
        {
            // Each top-level property of the root object is parsed and flattened into database
            // objects in document order, so a file written by ObjectsToFile yields its "objects"
            // list back. A root that is not a JSON object makes EnumerateObject throw.
            var document = JsonDocument.Parse(rgmFileContents.Contents);
            var databaseObjects = new List<DatabaseObject>();
            foreach (var jsonProperty in document.RootElement.EnumerateObject())
            {
                AddObjectFromJson(jsonProperty, databaseObjects);
            }
            return new DatabaseObjectList(databaseObjects);
        }

        static void AddObjectFromJson(JsonProperty jsonProperty, List<DatabaseObject> databaseObjects)
        {
            var parsedProperty = PropertyJsonDeserializer.PropertyFromJson(jsonProperty.Value, jsonProperty.Name);
            databaseObjects.AddRange(parsedProperty.AsDatabaseObjectList());
        }
    }
}

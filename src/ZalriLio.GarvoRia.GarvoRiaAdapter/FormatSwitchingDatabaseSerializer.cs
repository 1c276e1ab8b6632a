/*
 * Routes database serialization between a JSON serializer and an RGMF serializer. Single-file
 * reads and writes always go to the JSON serializer. Folder reads pick a serializer from the
 * format named in the folder's model.json, and folder writes pick one from the requested option.
 * When the format is Unspecified, ChooseSerializer falls back to JSON for reads and RGMF for
 * writes.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public class FormatSwitchingDatabaseSerializer : IDatabaseSerializer
    {
        private readonly JsonDatabaseSerializer jsonSerializer;
        private readonly RgmfDatabaseSerializer rgmfSerializer;

        const ObjectModelFormatOption DefaultReadFormat = ObjectModelFormatOption.Json;
        const ObjectModelFormatOption DefaultWriteFormat = ObjectModelFormatOption.Rgmf;

        public FormatSwitchingDatabaseSerializer(JsonDatabaseSerializer jsonSerializer, RgmfDatabaseSerializer rgmfSerializer)
        {
            this.jsonSerializer = jsonSerializer;
            this.rgmfSerializer = rgmfSerializer;
        }

        public Database DatabaseFromFile(FileContents file)
        {
            return jsonSerializer.DatabaseFromFile(file);
        }

        public Database DatabaseFromFolder(ExistingFolderPath folder, IRgcProgressReporter progress)
        {
            // The folder must contain model.json; its contents decide which serializer reads the
            // rest of the folder.
            var modelPath = Path.Combine(folder.Value, "model.json");
            var modelJson = new FileContents(File.ReadAllText(modelPath));
            var (_, modelFormat) = FolderSerialization.FromModelJsonString(modelJson);
            // A format string that does not convert to an option is reported as an invalid scripts
            // folder. One that converts to Unspecified resolves to the JSON read default.
            if (SerializationOptions.TryConvertStringToObjectModelFormatOption(modelFormat, out ObjectModelFormatOption? chosenModelFormat))
                return ChooseSerializer(chosenModelFormat.Value, DefaultReadFormat).DatabaseFromFolder(folder, progress);
            else
                throw new RgcException(ErrorCode.InvalidScriptsFolder, SensitiveString.From($"Unknown model serializer {modelFormat}"));
        }

        public FileContents DatabaseToFile(Database database, GenericOptions serializerOptions)
        {
            return jsonSerializer.DatabaseToFile(database, serializerOptions);    
        }

        public ScriptCollection DatabaseToFolder(Database database, SerializationOptions serializerOptions, IRgcProgressReporter progress)
        {
            return ChooseSerializer(serializerOptions.ObjectModelFormat, DefaultWriteFormat).DatabaseToFolder(database, serializerOptions, progress);
        }

        private IDatabaseSerializer ChooseSerializer(ObjectModelFormatOption requestedModelFormat, ObjectModelFormatOption defaultFormat)
        {
            // For example, Unspecified with the write default yields Rgmf. Any enum value other
            // than Json or Rgmf falls to the last arm and raises an assertion failure rather than
            // a user-facing error.
            var format = requestedModelFormat == ObjectModelFormatOption.Unspecified ? defaultFormat : requestedModelFormat; 

            return format switch {
                ObjectModelFormatOption.Json => jsonSerializer,
                ObjectModelFormatOption.Rgmf => rgmfSerializer,
                var other => throw RgcAssertions.UnhandledException(SensitiveString.From($"Unexpected format option: {other}")),
            };
        }
    }
}

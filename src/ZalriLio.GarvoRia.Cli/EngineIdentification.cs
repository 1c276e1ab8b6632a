/*
 * Works out which database engine is targeted, either from a JDBC URL or from the model.json
 * inside a scripts folder, and maps failures to RgcException codes specific to each kind of input.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;

namespace ZalriLio.GarvoRia.Cli;

public static class EngineIdentification
{
    public static EngineName FromJdbcUrl(string jdbcUrl)
    {
        var regex = new System.Text.RegularExpressions.Regex(@"^jdbc:(?<subprotocol>[a-z]+):.*");
        var match = regex.Match(jdbcUrl);
        if (!match.Success) throw new RgcException(ErrorCode.NotAJdbcUrl, SensitiveString.From($"Expected jdbc url, but got {jdbcUrl}"));
        return new EngineName(match.Groups["subprotocol"].Captures[0].Value);
    }

    public static EngineName FromFolder(string folderPath)
    {
        var jsonFile = Path.Combine(folderPath, "model.json");
        try
        {
            // A missing model.json is reported as an invalid scripts folder; any other
            // RgcException passes through the filter unchanged.
            return FromModelJsonFile(new FilePath(jsonFile).AssertExists());
        }
        catch (RgcException e) when (e.ErrorCode == ErrorCode.InputFileNotFound)
        {
            throw new RgcException(ErrorCode.InvalidScriptsFolder, SensitiveString.From($"Expected {jsonFile} to exist inside a scripts folder, but it was not found"));
        }
    }

    /// <summary>
    /// Extract the database engine type from an GarvoRia Core <c>model.json</c> file.
    /// </summary>
    public static EngineName FromModelJsonFile(ExistingFilePath filePath)
    {
        try
        {
            var jsonText = File.ReadAllText(filePath.Value);
            // A file holding only the JSON literal null deserializes to null and is treated as
            // engine "unknown"; any read or parse exception is rewrapped as InvalidModelFile
            // below.
            var model = JsonSerializer.Deserialize<ModelJsonFile>(jsonText) ?? new ModelJsonFile("unknown");
            return new EngineName(model.DatabaseEngine);
        }
        catch (Exception e)
        {
            throw new RgcException(ErrorCode.InvalidModelFile, SensitiveString.From($"Failed to parse {filePath} as json when determining database engine: {e.Message}"));
        }
    }

    /// <summary>
    /// Data type for deserializing the <c>model.json</c> files produced
    /// by GarvoRia Core. We only need <c>database-engine</c> so
    /// ignore others.
    /// </summary>
    internal sealed record ModelJsonFile(
        [property: JsonPropertyName("database-engine")] string DatabaseEngine);
}

// Stands in for the plug-in engines GarvoRia.SqlCompareEngine (sqlserver, folder sce) and
// GarvoRia.SchemaCompareOracle (oracle, folder sco), other products that are not rebuilt here.
// DynamicEngineLoader (EngineBuilder) loads the assembly, finds this single ICompareEngine and constructs
// it with the logger. The engine id comes from the build (AssemblyMetadata "EngineId", see
// PluginEngines.csproj). The stand-in answers GetMetadata and ModelDefault (the model of an empty
// database of its engine) and refuses every other operation with an RgcException.
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Json;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.Reflection;

namespace ZalriLio.GarvoRia.PluginEngines;

public class StandInCompareEngine : ICompareEngine
{
    private readonly IRgcLogger _logger;
    private readonly EngineName _engineName;

    public StandInCompareEngine(IRgcLogger logger)
    {
        _logger = logger;
        _engineName = new EngineName(typeof(StandInCompareEngine).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(x => x.Key == "EngineId").Value!);
    }

    public Task<ModelResult> ModelDefault(GenericOptions options)
    {
        _logger.LogSupportInfoForRg($"Stand-in {_engineName.JdbcString} engine: writing the model of an empty database");
        var database = new Database(_engineName, new Dictionary<PropertyName, Property>(), DatabaseObjectList.Empty);
        var json = DatabaseJsonSerializer.ToJsonString(database, indented: false);
        return Task.FromResult(new ModelResult(new FileContents(json), FurData.None));
    }

    public EngineMetadata GetMetadata()
    {
        return new EngineMetadata(SupportedOperations.ModelDefault, [], OptionsPerCommand.None);
    }

    public Task<FileContents> ModelFile(ExistingFilePath filePath, GenericOptions options) => throw Refuse(nameof(ModelFile));

    public Task<ModelResult> ModelLive(ConnectionInfo connectionInfo, GenericOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(ModelLive));

    public Task<ModelResult> ModelFolder(ExistingFolderPath sourceFolder, GenericOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(ModelFolder));

    public Task<ComparisonResult> Compare(ExistingFilePath sourceFile, ExistingFilePath targetFile, GenericOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(Compare));

    public Task<ScriptGenerationResult> GenerateScript(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(GenerateScript));

    public Task<ScriptCollection> GenerateFolder(FileContents sourceModel, GenericOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(GenerateFolder));

    public Task<ScriptCollection> GenerateGoalFolder(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(GenerateGoalFolder));

    public Task<FurData> RunScript(ConnectionInfo target, ScriptFile sql, GenericOptions options, IRgcProgressReporter progress) => throw Refuse(nameof(RunScript));

    private RgcException Refuse(string operation)
    {
        return new RgcException(ErrorCode.UnsupportedDatabaseEngine, SensitiveString.KnownSafe(
            $"The {_engineName.JdbcString} engine here is a stand-in plug-in that only answers get-metadata and model-default; {operation} is not available."));
    }
}

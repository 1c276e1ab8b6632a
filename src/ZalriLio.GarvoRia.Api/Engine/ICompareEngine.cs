/*
 * Defines what a comparison engine can do: build models from defaults, a file, a live connection
 * or a scripts folder, compare two model files, generate deployment scripts or script folders, and
 * run a script against a target. Most operations take a progress reporter, and GetMetadata is the
 * only synchronous member.
 */
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Connection;
using ZalriLio.GarvoRia.Api.Options;

namespace ZalriLio.GarvoRia.Api.Engine;

public interface ICompareEngine
{
    Task<ModelResult> ModelDefault(GenericOptions options);
    Task<FileContents> ModelFile(ExistingFilePath filePath, GenericOptions options);
    Task<ModelResult> ModelLive(ConnectionInfo connectionInfo, GenericOptions options, IRgcProgressReporter progress);
    Task<ModelResult> ModelFolder(ExistingFolderPath sourceFolder, GenericOptions options, IRgcProgressReporter progress);
    Task<ComparisonResult> Compare(ExistingFilePath sourceFile, ExistingFilePath targetFile, GenericOptions options, IRgcProgressReporter progress);
    /// <summary>
    /// Both generators that take a target model use deployment options, unlike GenerateFolder.
    /// </summary>
    Task<ScriptGenerationResult> GenerateScript(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress);
    Task<ScriptCollection> GenerateFolder(FileContents sourceModel, GenericOptions options, IRgcProgressReporter progress);
    Task<ScriptCollection> GenerateGoalFolder(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress);
    Task<FurData> RunScript(ConnectionInfo target, ScriptFile sql, IRgcProgressReporter progress);
    EngineMetadata GetMetadata();
}

using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

/// <summary>
/// Top-level facade of the Compare Engine. Although still at a low level, it provides useful functionality, providing
/// complete operations for performing certain tasks (like generating a whole deployment script from a configuration object).
/// </summary>
[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "This is only called across the C++/Cli bridge, and the behaviour is specified in that context.")]
public interface ICompareEngine
{
    Task<ModelResult> ModelDefault(GenericOptions options);
    /// <summary>
    /// Unlike the other model methods, this returns bare FileContents with no FurData.
    /// </summary>
    Task<FileContents> ModelFile(ExistingFilePath filePath, GenericOptions options);
    /// <summary>
    /// Reads the live database; its result exists only once awaited.
    /// </summary>
    Task<ModelResult> ModelLive(ConnectionInfo connectionInfo, GenericOptions options, IRgcProgressReporter progress);
    Task<ModelResult> ModelFolder(ExistingFolderPath sourceFolder, GenericOptions options, IRgcProgressReporter progress);

    Task<ComparisonResult> Compare(ExistingFilePath sourceFile, ExistingFilePath targetFile, GenericOptions options, IRgcProgressReporter progress);

    /// <summary>
    /// Takes both models directly, whereas ICompareEngine2.GenerateScript takes a differences
    /// stream instead.
    /// </summary>
    Task<ScriptGenerationResult> GenerateScript(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress);
    Task<ScriptCollection> GenerateFolder(FileContents sourceModel, GenericOptions options, IRgcProgressReporter progress);
    Task<ScriptCollection> GenerateGoalFolder(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress);
    /// <summary>
    /// Returns only FurData; no script output or model comes back to the caller.
    /// </summary>
    Task<FurData> RunScript(ConnectionInfo target, ScriptFile sql, GenericOptions options, IRgcProgressReporter progress);

    /// <summary>
    /// Takes no options or progress reporter, unlike every other operation here.
    /// </summary>
    EngineMetadata GetMetadata();
}

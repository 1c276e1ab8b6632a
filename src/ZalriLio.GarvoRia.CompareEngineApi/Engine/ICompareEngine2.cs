/*
 * Declares a synchronous, stream-based set of compare engine operations that return their results
 * directly or write them to a folder. Models come from a live connection, a folder or defaults.
 * Comparisons and script, folder or diff-text generation read their inputs from streams.
 */
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "This is only called across the C++/Cli bridge, and the behaviour is specified in that context.")]
public interface ICompareEngine2
{
    /// <summary>
    /// Every member except ModelDefault takes a progress reporter.
    /// </summary>
    ModelResult2 ModelLive(ConnectionInfo connection, GenericOptions options, IRgcProgressReporter progress);
    ModelResult2 ModelFolder(ExistingFolderPath folder, GenericOptions options, IRgcProgressReporter progress);
    ModelResult2 ModelDefault(GenericOptions options);
    ComparisonResult2 Compare(Stream source, Stream target, GenericOptions options, IRgcProgressReporter progress);
    DeploymentScript GenerateScript(Stream differences, GenericDeploymentOptions options, bool runOnTwo, Encoding encoding, IRgcProgressReporter progress);
    /// <summary>
    /// The output goes into the given folder rather than a return value; this folder is a
    /// FolderPath, while GenerateGoalFolder requires an ExistingFolderPath.
    /// </summary>
    void GenerateFolder(Stream snapshot, FolderPath outputFolder, GenericOptions options, IRgcProgressReporter progress);
    void GenerateGoalFolder(Stream differences, ExistingFolderPath outputFolder, GenericDeploymentOptions options, IRgcProgressReporter progress);
    /// <summary>
    /// The objects array selects which objects in the differences stream get diff text.
    /// </summary>
    ComparisonResult GenerateDiffText(Stream differences, string[] objects, IRgcProgressReporter progress);

    TableSummary Tables(ConnectionInfo connection, GenericOptions options, IRgcProgressReporter progress);
}

using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Telemetry;
using System;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.CompareEngineApi;

/// <summary>
/// This encapsulates all output formats from the GarvoRia cli tool.
/// </summary>
public interface IGarvoRiaOutputter
{
    void OutputVersion(VersionInformation versionInformation);
    void OutputSupportedEngines(IEnumerable<EngineName> engines);
    void OutputSerializedModel(string result);
    /// <summary>
    /// This overload takes FurData as part of its input tuple.
    /// </summary>
    void OutputDeploymentScript((string Script, DeploymentWarning[] Warnings, FurData FurData) result);
    /// <summary>
    /// The FilePath overload is the only output method that returns a value, handing FurData back
    /// to the caller.
    /// </summary>
    FurData OutputDeploymentScript(FilePath outputFilename, DeploymentScript result);
    void OutputSummaryWithDiffText(IEnumerable<Difference> result);
    void OutputSummary(DiffSummary[] comparisonResultSummary);
    void OutputPatch(Patch result);
    void OutputPatchSummary(PatchSummary result);
    void OutputEngineMetadata(CliEngineMetadata data);
    void OutputTerminatingError(Exception e);
    /// <summary>
    /// Errors arrive as SensitiveString rather than plain strings.
    /// </summary>
    void OutputCliParseErrors(SensitiveString[] errors);
    void OutputSerializedDifferences(EngineName engineName, Serializable toWrite, DiffSummary[] comparisonResultSummary, FilePath outputFilename);
    void OutputTables(StaticDataCandidate[] tables);
}

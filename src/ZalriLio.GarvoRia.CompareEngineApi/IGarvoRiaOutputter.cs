/*
 * Interface with one void method per kind of output, each receiving the value to present. Callers
 * hand over results and errors without choosing a format.
 */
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
    /// <summary>
    /// Unlike the other outputs, the serialized model arrives as a plain string.
    /// </summary>
    void OutputSerializedModel(string result);
    void OutputDeploymentScript(DeploymentScript result);
    void OutputDifferences(IEnumerable<Difference> result);
    void OutputPatch(Patch result);
    void OutputEngineMetadata(CliEngineMetadata data);
    /// <summary>
    /// Errors arrive either as a single exception or as an array of SensitiveString parse errors.
    /// </summary>
    void OutputTerminatingError(Exception e);
    void OutputCliParseErrors(SensitiveString[] errors);
}

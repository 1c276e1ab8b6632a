/*
 * Receives each kind of result the tool produces, from version and engine listings to models,
 * scripts, differences and patches, plus terminating exceptions and command-line parse errors,
 * leaving formatting and destination to implementations.
 */
using System;
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Output;

namespace ZalriLio.GarvoRia.Api;

public interface IGarvoRiaOutputter
{
    void OutputVersion(VersionInformation versionInformation);
    void OutputSupportedEngines(IEnumerable<EngineName> engines);
    void OutputSerializedModel(string result);
    void OutputDeploymentScript(DeploymentScript result);
    void OutputDifferences(IEnumerable<Difference> result);
    void OutputPatch(Patch result);
    void OutputEngineMetadata(CliEngineMetadata data);
    void OutputTerminatingError(Exception e);
    void OutputCliParseErrors(SensitiveString[] errors);
}

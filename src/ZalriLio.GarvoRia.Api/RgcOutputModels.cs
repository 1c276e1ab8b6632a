/*
 * Immutable records that carry version details, progress, deployment scripts with warnings, and
 * engine metadata.
 */
using ZalriLio.GarvoRia.Api.Engine;
using ZalriLio.GarvoRia.Api.Options;

namespace ZalriLio.GarvoRia.Api
{
    public record VersionInformation(
        string FullVersionText,
        string VersionNumber,
        string ProductName,
        string Copyright);

    public record PercentComplete(byte Percent, string Message);

    public record DeploymentScript(string Script, DeploymentWarning[] Warnings);

    public record DeploymentWarning(string WarningId, string WarningMessage, int LineNumber);

    public record CliEngineMetadata(
        string[] SupportedVerbs,
        ObjectTypeMetadata[] ObjectTypes,
        OptionsPerCommand OptionsPerCommand)
    {
        /// <summary>
        /// Merges the three option lists, drops duplicates by default equality with Union, then
        /// sorts by Key. The query runs again on every access.
        /// </summary>
        public IEnumerable<OptionMetadata> OptionsMetadata => OptionsPerCommand.ModelOptions
            .Union(OptionsPerCommand.ComparisonOptions)
            .Union(OptionsPerCommand.GenerationOptions)
            .ToArray()
            .OrderBy(x => x.Key);
    }
}

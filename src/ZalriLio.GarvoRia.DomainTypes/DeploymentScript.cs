/*
 * A script's text, plus warnings tied to line numbers.
 */
namespace ZalriLio.GarvoRia.DomainTypes
{
    public record DeploymentScript(string Script, DeploymentWarning[] Warnings);

    public record DeploymentWarning(string WarningId, string WarningMessage, int LineNumber);
}

/*
 * Returns a generated deployment script together with its FurData as one value.
 */
using ZalriLio.GarvoRia.Api.Comparison;

namespace ZalriLio.GarvoRia.Api.Engine
{
	public record ScriptGenerationResult(DeploymentScript DeploymentScript, FurData FurData);
}

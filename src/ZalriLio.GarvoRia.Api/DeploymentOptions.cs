/*
 * Immutable settings bundle for a deployment run.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Api
{
    public record DeploymentOptions(
        string[]? SelectedDifferenceIds,
        ModelValidationWarningLevel ModelValidationWarningLevel,
        bool IncludeCommentHeader,
        bool OmitSchemaNames
    )
    {
        /// <summary>
        /// Null ids, logged warnings, comment header on, schema names kept.
        /// </summary>
        public static readonly DeploymentOptions Default = new(null, ModelValidationWarningLevel.Log, true, false);
    }
}

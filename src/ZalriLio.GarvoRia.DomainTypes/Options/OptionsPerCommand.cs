/*
 * Groups option descriptions for model, comparison, generation and script-running commands.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Options;

public record OptionsPerCommand(OptionMetadata[] ModelOptions, OptionMetadata[] ComparisonOptions, OptionMetadata[] GenerationOptions, OptionMetadata[] RunScriptOptions)
{
    /// <summary>
    /// A shared instance in which all four arrays are empty.
    /// </summary>
    public static readonly OptionsPerCommand None = new OptionsPerCommand([], [], [], []);
}

/*
 * Defines the optional "ignore-newlines-in-text-objects" option, limited to "all" or "off" and
 * defaulting to "off"; the shared helper parses it.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class NewlineHandlingOption : IEngineOption<string>
{
    /// <summary>
    /// ParseComparisonOptions turns "all" into ignoring newline differences, and any other value,
    /// including "off", into not ignoring them.
    /// </summary>
    public static class Values
    {
        public const string All = "all";
        public const string Off = "off";
    }
    public OptionMetadata Metadata { get; } = new("ignore-newlines-in-text-objects",
        "Ignore newlines in text objects",
        "How to compare text objects with differing newline styles (Windows vs Linux).",
        IsOptional: true,
        DefaultValue: Values.Off,
        AllowedValues: [Values.All, Values.Off]
    );

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}

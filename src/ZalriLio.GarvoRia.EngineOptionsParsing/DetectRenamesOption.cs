/*
 * Declares the "detect-table-and-column-renames" engine option: an optional string limited to
 * "off" or "identical-only" and defaulting to "off". Parsing is handed to the shared descriptor
 * helper, which uses this metadata.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class DetectRenamesOption : IEngineOption<string>
{
    public static class Values
    {
        public const string Off = "off";
        public const string IdenticalOnly = "identical-only";
    }
    /// <summary>
    /// ParseComparisonOptions turns "identical-only" into true and every other value, including
    /// "off", into false.
    /// </summary>
    public OptionMetadata Metadata { get; } = new("detect-table-and-column-renames",
      "Detect table and column renames",
      "Attempt to detect renamed tables and columns, then deploy renames in the resulting script rather than dropping and creating those objects.",
      IsOptional: true,
      DefaultValue: Values.Off,
      AllowedValues: [Values.Off, Values.IdenticalOnly]
    );

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}

/*
 * Required comma-separated option whose successful value is a string array; it relies entirely on
 * the shared checks.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

public class RequiredArrayOption
    : IEngineOption<string[]>
{
    public RequiredArrayOption(
        string optionKey,
        string optionName,
        string optionDescription,
        string[]? Aliases = null
    )
    {
        // IsOptional false with a null default means an absent or blank value always fails.
        Metadata = new OptionMetadata(
            optionKey,
            optionName,
            optionDescription,
            IsOptional: false,
            DefaultValue: null,
            IsArray: true,
            Aliases: Aliases
        );
    }

    public OptionMetadata Metadata { get; }

    public bool TryParse(GenericOptions input, [NotNullWhen(true)] out object? result, [NotNullWhen(false)] out (ErrorCode, SensitiveString)? error)
    {
        // Because the value is required and non-blank, success always yields a split string[],
        // e.g. "a,b" becomes ["a", "b"], which matches the string[] read back by GetValue.
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}

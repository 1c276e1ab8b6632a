/*
 * Defines the optional "use-database" string option, with no default and no list of allowed
 * values, and passes parsing to the shared helper. ParseRunScriptOptions copies its parsed value
 * into RunScriptOptions.DefaultDatabase.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class UseDatabaseOption : IEngineOption<string>
{
    public OptionMetadata Metadata { get; } = new("use-database",
        "Use database",
        "Specifies a database to run generated scripts against.",
        IsOptional: true
    );

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}

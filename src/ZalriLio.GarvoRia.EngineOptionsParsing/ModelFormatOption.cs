/*
 * Defines the optional "experimental-format" option, whose allowed values are copied from
 * SerializationOptions.ModelFormatValidNames; parsing goes to the shared helper.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;
using System.Linq;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class ModelFormatOption : IEngineOption<string>
{
    /// <summary>
    /// No default is set here. ParseSerializationOptions throws if the parsed value cannot be
    /// converted to a model format.
    /// </summary>
    public OptionMetadata Metadata { get; } = new(
        "experimental-format",
        "Experimental format",
        "The format used to serialize database objects when generating a model folder.",
        IsOptional: true,
        AllowedValues: SerializationOptions.ModelFormatValidNames.ToArray()
    );

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}

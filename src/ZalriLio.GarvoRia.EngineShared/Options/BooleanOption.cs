/*
 * Boolean engine option: the shared checks supply the raw value, and Convert.ToBoolean then
 * converts it, with any conversion failure turned into an InvalidEngineOption error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

public class BooleanOption(OptionMetadata metadata) : IEngineOption<Boolean>
{
    public OptionMetadata Metadata => metadata;

    public bool TryParse(
        GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        // Missing, blank and disallowed values are rejected here, before any conversion.
        if (!OptionDescriptorShared.TryParse(metadata, input, out result, out error))
        {
            return false;
        }

        try
        {
            // Accepts "true" or "false" in any case, while "1" or "yes" throws FormatException; a
            // null value from an optional option with no default becomes false.
            result = Convert.ToBoolean(result);
        }
        catch (Exception e)
        {
            error = (
                ErrorCode.InvalidEngineOption,
                SensitiveString.From(
                    $"Failed to parse option from {metadata.Key} as boolean: {e.Message}"
                )
            );
            return false;
        }

        error = null;
        return true;
    }
}

/*
 * Applies the checks shared by all engine options to one raw string: presence, blankness, allowed
 * values, and comma splitting for array options. Optional options fall back to their default when
 * the value is missing or blank, while required ones fail with MissingEngineOption or
 * InvalidEngineOption. On success, result is the string, a string array for array options, or null
 * when an optional option has no default.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

public static class OptionDescriptorShared
{
    public static bool TryParse(
        OptionMetadata metadata,
        GenericOptions input,
        out object? result,
        [NotNullWhen(false)] out (ErrorCode, SensitiveString)? error
    )
    {
        if (!metadata.TryGet(input, out string? rawValue))
        {
            if (metadata.IsOptional)
            {
                rawValue = metadata.DefaultValue;
            }
            else
            {
                result = null;
                error = (
                    ErrorCode.MissingEngineOption,
                    SensitiveString.From(
                        $"Expected {metadata.Name} option ({metadata.Key}) to be provided."
                    )
                );
                return false;
            }
        }

        // A default that arrives here is not rejected even if blank, because the optional branch
        // just reassigns it.
        if (String.IsNullOrWhiteSpace(rawValue))
        {
            if (metadata.IsOptional)
            {
                rawValue = metadata.DefaultValue;
            }
            else
            {
                result = null;
                error = (
                    ErrorCode.InvalidEngineOption,
                    SensitiveString.From(
                        $"Expected {metadata.Name} option ({metadata.Key}) to have a value, but was empty."
                    )
                );
                return false;
            }
        }

        // Scalar values must match an allowed value exactly; array values are checked element by
        // element below.
        if (metadata != null && !metadata.IsArray && metadata.AllowedValues != null && rawValue != null && !metadata.AllowedValues.Contains(rawValue))
        {
            result = null;
            error = (
                ErrorCode.InvalidEngineOption,
                SensitiveString.From(
                    $"Expected '{metadata.Name}' option to have value in " +
                    $"'{string.Join(", ", metadata.AllowedValues)}', but was '{rawValue}'"
                )
            );
            return false;
        }

        result = rawValue;
        error = null;

        if (metadata.IsArray && rawValue != null)
        {
            // Split does no trimming: "a, b" gives "a" and " b", so " b" fails an allowed list
            // containing "b".
            var splittedValues = rawValue.Split(",");

            if (metadata.AllowedValues != null)
            {
                var notAllowedValues = splittedValues.Except(metadata.AllowedValues).ToArray();

                if (notAllowedValues.Any())
                {
                    error = (
                        ErrorCode.InvalidEngineOption,
                        SensitiveString.From(
                            $"Invalid values for {metadata.Name} option ({metadata.Key}):" +
                        $" {String.Join(",", notAllowedValues)}"
                        )
                    );
                    // On this failure, result still holds the unsplit string set above.
                    return false;
                }
            }
            result = splittedValues;
        }
        return true;
    }
}

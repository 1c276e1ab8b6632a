/*
 * Turns a connection-string ConversionResult into its value, or into an RgcException with
 * FailedToParseJdbcUrl whose message concatenates one sentence per conversion error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.ConnectionStringConverter;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.ConnectionStrings;

public static class ConversionResultExtensionMethods
{
    public static T ResultOrThrowIfErrors<T>(this ConversionResult<T> input)
        where T : class
    {
        // Any reported error rejects the result, even when a value was also produced.
        if (input.Errors.Any())
        {
            throw MakeError(input.Errors);
        }

        return input.ResultOrThrow(MakeError);
    }

    static RgcException MakeError(IReadOnlyCollection<ConversionError> arg)
    {
        return new RgcException(
            ErrorCode.FailedToParseJdbcUrl,
            SensitiveString.Join("", arg.Select(MakeError))
        );
    }

    static SensitiveString MakeError(ConversionError x)
    {
        // A null or empty message leaves no trailing ": " after the quoted value.
        var separator = String.IsNullOrEmpty(x.Message) ? "" : ": " + x.Message;
        return SensitiveString.From($"Conversion error {x.Type} for property {x.Property} with value '{x.Value}'{separator}");
    }
}

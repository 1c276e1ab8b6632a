/*
 * Holds option values by primary key after a successful parse and returns them typed through the
 * option object.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

public class ParseResult
{
    Dictionary<string, object?> _parsedOptions;

    public ParseResult(Dictionary<string, object?> parsedOptions)
    {
        _parsedOptions = parsedOptions;
    }

    public T? GetValue<T>(IEngineOption<T> option)
    {
        try
        {
            // This is an unboxing cast, so a stored value of another type throws
            // InvalidCastException, which is not caught here.
            return (T?)_parsedOptions[option.Metadata.Key];
        }
        catch (KeyNotFoundException)
        {
            throw RgcAssertions.UnhandledException(
                SensitiveString.KnownSafe($"Value for {option.Metadata.Key} not found in generic option parse results: was this option provided to the parser?")
            );
        }
    }
}

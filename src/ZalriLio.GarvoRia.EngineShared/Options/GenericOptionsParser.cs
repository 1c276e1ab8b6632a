/*
 * Validates engine options in one pass: every registered option parses the input, all failures are
 * combined into one exception, and then any input key that matches no option key or alias is
 * rejected. Values are stored by primary key in a ParseResult.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

public class GenericOptionsParser
{
    private readonly Dictionary<string, IEngineOption> _parsers;

    public GenericOptionsParser(params IEngineOption[] parameters)
    {
        // Only primary keys are checked; aliases are not compared with each other or with keys.
        RgcAssertions.FailIf(
            parameters.Select(x => x.Metadata.Key).Distinct().ToArray().Length != parameters.Length,
            SensitiveString.KnownSafe("parameters must all have unique keys")
        );

        _parsers = parameters.ToDictionary(x => x.Metadata.Key, x => x);
    }

    public ParseResult Parse(GenericOptions inputOptions)
    {
        var parseResults = new Dictionary<string, object?>();
        var parseErrors = new List<(ErrorCode, SensitiveString)>();
        // Every option is parsed even after a failure, so the thrown error lists all problems at
        // once.
        foreach (var parser in _parsers.Values)
        {
            if (parser.TryParse(inputOptions, out var parseResult, out var parseError))
            {
                parseResults[parser.Metadata.Key] = parseResult;
            }
            else
            {
                parseErrors.Add(parseError.Value);
            }
        }

        if (parseErrors.Any())
        {
            // Parse errors are thrown first, so unknown keys are reported only when all options
            // parse.
            ThrowForParseErrors(parseErrors);
        }

        // Comparison is exact, so a key that differs only in case counts as unrecognized.
        var unrecognizedOptions = inputOptions.Options.Keys
            .Except(_parsers.SelectMany(p => p.Value.Metadata.KeyAndAliases))
            .Select(SensitiveString.Unsafe);

        if (unrecognizedOptions.Any())
        {
            ThrowForUnrecognizedOptions(unrecognizedOptions);
        }

        return new ParseResult(parseResults);
    }

    static void ThrowForParseErrors(IEnumerable<(ErrorCode errorCode, SensitiveString errorMessage)> parseErrors)
    {
        // The first error's code stands for the whole set; the messages are joined with spaces.
        throw new RgcException(
            parseErrors.First().errorCode,
            SensitiveString.Join(" ", parseErrors.Select(x => x.errorMessage))
        );
    }

    static void ThrowForUnrecognizedOptions(IEnumerable<SensitiveString> unrecognizedOptions)
    {
        throw new RgcException(ErrorCode.InvalidEngineOption, SensitiveString.From($"Unrecognized option(s): {SensitiveString.Join(", ", unrecognizedOptions)}"));
    }
}

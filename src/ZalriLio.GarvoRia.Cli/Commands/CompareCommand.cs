/*
 * Compares two JSON model files through the database engine they were saved from, and refuses a
 * pair from different engine types. The handler checks that both files exist, identifies each
 * engine, builds one engine and runs its comparison with the parsed generic options and a progress
 * slice. Before output, each difference whose definitions differ only in line endings is rewritten
 * so that each line break it detects is preceded by a visible marker glyph. The result's usage
 * data goes back to the usage-reporting wrapper.
 */
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;
using System.Text;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Telemetry;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class CompareCommand : RgCommand
{
    public CompareCommand(Dependencies dependencies) : base(dependencies, "compare", "Compare the given models")
    {
        AddArgument(new Argument<string>("source", "Path to the source JSON model to use in the comparison"));
        AddArgument(new Argument<string>("target", "Path to the target JSON model to use in the comparison"));
        AddOption(CommonOptions.Option);

        Handler = CommandHandler.Create<string, string, string[]>(
            CompareHandler
        );
    }

    private async Task CompareHandler(string source, string target, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            var sourcePath = new FilePath(source).AssertExists();
            var targetPath = new FilePath(target).AssertExists();

            progress.Report(new PercentComplete(5, "Locating model files"));
            var sourceEngine = EngineIdentification.FromModelJsonFile(sourcePath);
            var targetEngine = EngineIdentification.FromModelJsonFile(targetPath);

            // Both models must come from the same engine, since one engine built from the source's
            // type runs the whole comparison.
            if (sourceEngine != targetEngine)
            {
                throw new RgcException(ErrorCode.InconsistentEngineTypes,
                    SensitiveString.KnownSafe("Cannot compare two models from different database types"), Array.Empty<KeyValuePair<string, SensitiveString>>());
            }

            EngineNameForUsageReporting = sourceEngine;

            var engine = EngineBuilder.Build(logger, sourceEngine);
            var genericOptions = CommonOptions.ParseGenericOptions(option);
            var progressComparing = progress.Partition(10, 90);
            var comparisonResult = await engine.Compare(sourcePath, targetPath, genericOptions, progressComparing);
            // Applied before output, so the printed differences already carry the newline markers.
            comparisonResult = HighlightNewlineOnlyDifferences(comparisonResult);
            progress.Report(new PercentComplete(100, "Comparison successfully run."));

            outputter.OutputDifferences(comparisonResult.Differences);

            return comparisonResult.FurData;
        });
    }


    private static ComparisonResult HighlightNewlineOnlyDifferences(
        ComparisonResult comparisonResult
    )
    {
        // A record copy that replaces only the Differences array; the other fields of the result,
        // including FurData, carry over.
        return comparisonResult with
        {
            Differences = comparisonResult.Differences.Select(HighlightNewlineOnlyDifferences).ToArray()
        };
    }

    /// <summary>
    /// Returns the difference unchanged unless both sides exist and their definitions differ only
    /// in line endings, in which case both definitions get newline markers.
    /// </summary>
    internal static Difference HighlightNewlineOnlyDifferences(
        Difference diff)

    {
        if (diff.InSource == null || diff.InTarget == null)
        {
            // already clear there's an addition or a removal
            return diff;
        }

        if (diff.InSource.Definition == diff.InTarget.Definition)
        {
            // there's no diff, but sqlcompare found a diff previously.
            // We can't explain why it occurred, but we don't want to highlight it as a whitespace won't fixer
            return diff;
        }

        if (diff.InSource.Definition.ReplaceLineEndings() != diff.InTarget.Definition.ReplaceLineEndings())
        {
            // modification is not a line ending modification. Hence not a whitespace won't fixer
            return diff;
        }

        // Example: source "a\r\nb" and target "a\nb" normalise to the same text, so they become
        // "a␍␊\r\nb" and "a␊\nb", showing the CRLF versus LF mismatch.
        return diff with
        {
            InSource = AddNewlineCharacters(diff.InSource),
            InTarget = AddNewlineCharacters(diff.InTarget)
        };
    }

    private static ObjectWithSql AddNewlineCharacters(
        ObjectWithSql sql)
    {
        return sql with
        {
            Definition = AddNewlineCharacters(sql.Definition)
        };
    }

    /// <summary>
    /// Walks the text one line break at a time: it copies the text before the break, then a marker
    /// glyph followed by the original break character, and finally whatever follows the last break.
    /// </summary>
    private static string AddNewlineCharacters(ReadOnlySpan<char> remainingText)
    {
        var newLinesToMarkers = new Dictionary<char, char>
        {
            { '\r', '␍' },
            { '\n', '␊' },
            { '\v', '␋' },
            { '\f', '␌' },
            { '\u0085', '␤' },
            { '\u2028', '⤶' },
            { '\u2029', '↩' },
        };

        var builder = new StringBuilder();
        while (true)
        {
            var firstNewlineIndex = remainingText.IndexOfAny("\r\n\f\u0085\u2028\u2029");
            if (firstNewlineIndex == -1)
            {
                break;
            }

            builder.Append(remainingText[..firstNewlineIndex]);

            var newlineChar = remainingText[firstNewlineIndex];
            // When the break is the last character there is no next one, and '\0' then keeps a
            // trailing lone '\r' from being read as CRLF.
            var nextChar = remainingText.Length > firstNewlineIndex + 1
                ? remainingText[firstNewlineIndex + 1]
                : '\0';
            // A CRLF pair gets the two-glyph marker once, followed by both original characters,
            // rather than one marker per character.
            if (newlineChar == '\r' && nextChar == '\n')
            {
                builder.Append("␍␊");
                builder.Append("\r\n");
                firstNewlineIndex++; // extra skip for the second character in \r\n
            }
            else if (newLinesToMarkers.TryGetValue(newlineChar, out var newLineMarker))
            {
                builder.Append(newLineMarker);
                builder.Append(newlineChar);
            }
            else
            {
                throw RgcAssertions.UnhandledException(SensitiveString.From(
                    $"Failed to handle newline char {(int)newlineChar}"));
            }

            // Slices past the break, covering both characters for CRLF, so the next search starts
            // after it.
            remainingText = remainingText[(firstNewlineIndex + 1)..];
        }

        // The text after the last break, or the whole input when there is no break, is appended as
        // is.
        builder.Append(remainingText);
        return builder.ToString();
    }
}

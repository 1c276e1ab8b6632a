/*
 * Writes results as human-readable text. Results such as versions, models, scripts, difference
 * tables, patches, metadata and engine lists go to stdout. Support messages, progress, parse
 * errors and terminating errors go to stderr. Each method formats one kind of value and writes it
 * through the injected delegates. The class keeps no state apart from those delegates.
 */
using System.Linq;
using System.Text;
using System.Text.Json;
using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli;

public class RgcDefaultLogger : IRgcLogger, IGarvoRiaOutputter, IRgcProgressReporter
{
    private readonly Action<string> writeToStdOut;
    private readonly Action<string> writeToStdErr;

    public RgcDefaultLogger(Action<string> writeToStdOut, Action<string> writeToStdErr)
    {
        this.writeToStdOut = writeToStdOut;
        this.writeToStdErr = writeToStdErr;
    }
    
    /// <summary>
    /// Support messages go to stderr, so they never mix with results on stdout, and each is
    /// followed by a newline.
    /// </summary>
    public void LogSupportInfoForRg(string message)
    {
        writeToStdErr(message);
        writeToStdErr(Environment.NewLine);
    }
 
    public void OutputVersion(VersionInformation versionInformation)
    {
        // Only the full version text is written, with no trailing newline.
        writeToStdOut(versionInformation.FullVersionText);
    }

    public void OutputSerializedModel(string result)
    {
        writeToStdOut(result);
    }

    public void OutputDeploymentScript(DeploymentScript result)
    {
        writeToStdOut(result.Script);
        writeToStdOut(Environment.NewLine);
    }

    /// <summary>
    /// Prints one row per difference, with source type and name, a two-character marker, then
    /// target name and type in mirrored order.
    /// </summary>
    public void OutputDifferences(IEnumerable<Difference> result)
    {
        var diffs = result.ToArray();
        // Empty input prints a fixed message with no header and no trailing newline.
        if (!diffs.Any())
        {
            writeToStdOut("No objects were found in the compared databases");
            return;
        }
        // Each width is the longest value in that column, but never less than its header. A side
        // that is missing has a name length of 0 through FullName and a type length of 0 through
        // the null check. For example, names "dbo.Orders" and "T" give a width of 10.
        var nameColWidth = Math.Max("NAME".Length, diffs.Max(x => FullName(x.InSource).Length));
        var typeColWidth = Math.Max("TYPE".Length, diffs.Max(x => (x.InSource?.ObjectType.Length ?? 0)));
        var targetNameColWidth = Math.Max("NAME".Length, diffs.Max(x => FullName(x.InTarget).Length));
        var targetTypeColWidth = Math.Max("TYPE".Length, diffs.Max(x => (x.InTarget?.ObjectType.Length ?? 0)));

        // The doubled braces become literal braces. With type width 5 and name width 10, this
        // yields "{0, -5}  {1, -10}  {2}  {3, -4}  {4, -4}\n", which pads every column to the left
        // except the marker column.
        var format = $"{{0, -{typeColWidth}}}  {{1, -{nameColWidth}}}  {{2}}  {{3, -{targetNameColWidth}}}  {{4, -{targetTypeColWidth}}}\n";
        // The marker column has no width, so its header is two spaces to line up with the
        // two-character markers.
        writeToStdOut(string.Format(format, "TYPE", "NAME", "  ", "NAME", "TYPE"));
        foreach (var diff in diffs)
        {
            // A null ObjectType formats as an empty string, so a missing side leaves blank cells.
            writeToStdOut(string.Format(format, diff.InSource?.ObjectType, FullName(diff.InSource), DiffTypeIcon(diff.DifferenceType), FullName(diff.InTarget), diff.InTarget?.ObjectType));
        }
    }

    public void OutputPatch(Patch result)
    {
        // Only the patch is written as indented JSON, since the other results here are plain text.
        writeToStdOut(JsonSerializer.Serialize(result, new JsonSerializerOptions{ WriteIndented = true }));
    }

    public void OutputEngineMetadata(CliEngineMetadata data)
    {
        writeToStdOut("Supported operations:\n");
        foreach (var metadataSupportedVerb in data.SupportedVerbs)
        {
            writeToStdOut($"  {metadataSupportedVerb}\n");
        }

        writeToStdOut("Supported object types:\n");
        foreach (var x in data.ObjectTypes)
        {
            writeToStdOut($"  {x.InSentenceCase} ({x.Code})\n");
        }

        writeToStdOut("\n");
        
        writeToStdOut($"Options available for model commands: {FormatOptions(data.OptionsPerCommand.ModelOptions)}\n");
        writeToStdOut($"Options available for comparison commands: {FormatOptions(data.OptionsPerCommand.ComparisonOptions)}\n");
        writeToStdOut($"Options available for deployment commands: {FormatOptions(data.OptionsPerCommand.GenerationOptions)}\n");
        writeToStdOut($"Options available for run script commands: {FormatOptions(data.OptionsPerCommand.RunScriptOptions)}\n");
        writeToStdOut("\n");
        writeToStdOut("Details on options:\n");
        // Hidden options are left out here, as they are in FormatOptions. Required options get a
        // "[Required]" marker after the key.
        foreach (var option in data.OptionsMetadata.Where(x => x.IsVisible))
        {
            writeToStdOut($"  {option.Key} {(option.IsOptional? "" : "[Required]")}\n");
            writeToStdOut($"    {option.Description}\n");
            // Options without a list of allowed values skip the "Valid values" line.
            if (option.AllowedValues != null)
            {
                writeToStdOut($"    Valid values are: {string.Join(",", option.AllowedValues)}\n");
            }
        }
    }

    private static string FormatOptions(IEnumerable<OptionMetadata> options)
    {
        // Returns the keys of visible options, joined by ", ". An empty or all-hidden list gives
        // an empty string.
        return string.Join(", ", options.Where( x => x.IsVisible).Select(x => x.Key));
    }

    /// <summary>
    /// Maps the four known difference kinds to two-character markers. Any other non-null value is
    /// printed as it is.
    /// </summary>
    private string DiffTypeIcon(string diffType)
    {
        return diffType switch
        {
            "Different" => "!=",
            "Equal" => "==",
            "OnlyInSource" => ">>",
            "OnlyInTarget" => "<<",
            not null => diffType
        };
    }

    /// <summary>
    /// Returns "" for a missing side. It returns "Schema.Name" when the schema has non-whitespace
    /// text and just the name otherwise. For example, schema "dbo" and name "Orders" give
    /// "dbo.Orders", while schema " " gives "Orders".
    /// </summary>
    private static string FullName(ObjectWithSql obj)
    {
        if (obj == null)
        {
            return "";
        }
        return string.IsNullOrWhiteSpace(obj.Schema)?
            obj.Name : 
            obj.Schema+"."+obj.Name;
    }

    /// <summary>
    /// Error-coded failures print only the message. A failure whose code is Unhandled also prints the
    /// stack trace. Any other exception is printed in full by its ToString.
    /// </summary>
    public void OutputTerminatingError(Exception e)
    {
        if (e is RgcException rgc)
        {
            if (rgc.ErrorCode != ZalriLio.GarvoRia.Error.ErrorCode.Unhandled)
            {
                writeToStdErr(rgc.SensitiveMessage.UnsafeValue+"\n");
                return;
            }
            else
            {
                writeToStdErr(rgc.SensitiveMessage.UnsafeValue+"\n");
                // This is the stack trace of the RgcException itself, which is printed only for
                // the Unhandled code.
                writeToStdErr(rgc.StackTrace+"\n");
                return;
            }
        }
        // Exception.ToString includes the type, message and stack trace.
        writeToStdErr($"Unhandled error: {e}\n");
    }

    /// <summary>
    /// Prints each error on its own line, then a usage hint, all in a single stderr write.
    /// </summary>
    public void OutputCliParseErrors(SensitiveString[] errors)
    {
        StringBuilder stringBuilder = new ();
        foreach (var error in errors)
        {
            stringBuilder.AppendLine(error.UnsafeValue);
        }
        stringBuilder.AppendLine("See 'garvoria --help' for usage.");
        writeToStdErr(stringBuilder.ToString());
    }

    public void OutputSupportedEngines(IEnumerable<EngineName> engines)
    {
        writeToStdOut("Supported engine names for model-default and get-metadata:\n");
        // Each engine's JdbcString is indented by two spaces. The list is joined with newlines and
        // ends with one.
        writeToStdOut(string.Join("\n", engines.Select(x => "  "+ x.JdbcString)) + "\n");
    }

    /// <summary>
    /// Prints progress to stderr. For example, Percent 40 with Message "Reading schema" becomes
    /// "40% Reading schema" followed by a newline.
    /// </summary>
    public void Report(PercentComplete value)
    {
        StringBuilder stringBuilder = new ();
        stringBuilder.Append(value.Percent);
        stringBuilder.Append("% ");
        stringBuilder.Append(value.Message);
        stringBuilder.AppendLine();
        writeToStdErr(stringBuilder.ToString());
    }

}

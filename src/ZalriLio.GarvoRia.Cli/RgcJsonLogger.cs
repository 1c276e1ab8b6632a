/*
 * Writes the same outputs as the text logger but as JSON, for callers that parse the tool's
 * output. Results go to stdout as one JSON value with no trailing newline. Each support message,
 * progress update or error goes to stderr as one JSON object followed by "\n", which gives one
 * record per line. Parse errors are sent through the terminating-error path, so they share the
 * error record shape.
 */
using System.Linq;
using System.Text.Json;
using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli;

public class RgcJsonLogger : IRgcLogger, IGarvoRiaOutputter, IRgcProgressReporter
{
    private readonly Action<string> writeToStdOut;
    private readonly Action<string> writeToStdErr;

    public RgcJsonLogger(Action<string> writeToStdOut, Action<string> writeToStdErr)
    {
        this.writeToStdOut = writeToStdOut;
        this.writeToStdErr = writeToStdErr;
    }

    public void LogSupportInfoForRg(string message)
    {
        // The anonymous member takes the variable's name, so this becomes {"message":"..."} in
        // lower case.
        writeToStdErr(JsonSerializer.Serialize(new {message }));
        writeToStdErr("\n");
    }

    public void OutputVersion(VersionInformation versionInformation)
    {
        writeToStdOut(JsonSerializer.Serialize(new
        {
            versionInformation.FullVersionText,
            versionInformation.VersionNumber,
            versionInformation.ProductName,
            versionInformation.Copyright
        }));
    }

    public void OutputSerializedModel(string result)
    {
        // The model arrives already serialized and is passed through unchanged.
        writeToStdOut(result);
    }

    public void OutputDeploymentScript(DeploymentScript result)
    {
        // Each warning is reduced to its id, message and line number, next to the script text.
        writeToStdOut(JsonSerializer.Serialize(new
        {
            result.Script, 
            Warnings = result.Warnings.Select(x => new
            {
                x.WarningId,
                x.WarningMessage,
                x.LineNumber
            }).ToArray()
        }));
    }

    public void OutputDifferences(IEnumerable<Difference> result)
    {
        // Uses default serializer options, so the output is compact and not indented.
        writeToStdOut(JsonSerializer.Serialize(result));
    }

    public void OutputPatch(Patch result)
    {
        writeToStdOut(JsonSerializer.Serialize(result));
    }

    public void OutputEngineMetadata(CliEngineMetadata data)
    {
        // The per-command option lists are serialized as arrays of keys. Object types and visible
        // options are flattened into anonymous objects.
        writeToStdOut(JsonSerializer.Serialize(new
        {
            data.SupportedVerbs,
            ObjectTypes = data.ObjectTypes.Select(x => new
            {
                x.Code,
                x.InSentenceCase,
                x.InSentenceCasePlural,
                x.IsSchema
            }),
            OptionsMetadata = data.OptionsMetadata.Where(x => x.IsVisible).Select(x => new
            {
                x.Key,
                x.Name,
                x.Description,
                x.IsOptional,
                x.DefaultValue,
                x.IsArray,
                x.AllowedValues
            }).ToArray(),
            Model = FormatOptions(data.OptionsPerCommand.ModelOptions),
            Comparison = FormatOptions(data.OptionsPerCommand.ComparisonOptions),
            Deployment = FormatOptions(data.OptionsPerCommand.GenerationOptions)
        }));
    }

    /// <summary>
    /// Returns a lazy sequence of visible option keys, which the serializer enumerates into a JSON
    /// array.
    /// </summary>
    private static IEnumerable<string> FormatOptions(IEnumerable<OptionMetadata> options)
    {
        return options.Where( x => x.IsVisible).Select(x => x.Key);
    }

    public void OutputTerminatingError(Exception e)
    {
        // Exceptions other than RgcException are labelled with ErrorCode.Unhandled. Their stack
        // trace still goes out in the StackTrace field.
        var (ec, message) = e is RgcException rgc
            ? (rgc.ErrorCode, rgc.SensitiveMessage.UnsafeValue)
            : (ErrorCode.Unhandled, e.Message);

        // ErrorNumberName is the enum member's name. The StackTrace field holds the whole ToString
        // text, not only the trace frames.
        writeToStdErr(JsonSerializer.Serialize(new { Error = new { Message = message, ErrorNumberName = ec.ToString(), StackTrace = e.ToString() } }));
        writeToStdErr("\n");
    }

    public void OutputCliParseErrors(SensitiveString[] errors)
    {
        // All parse errors are joined with spaces into one BadCliArguments message, which prints
        // as a single error record.
        OutputTerminatingError(new RgcException(ErrorCode.BadCliArguments, SensitiveString.Join(" ", errors), Array.Empty<KeyValuePair<string, SensitiveString>>()));
    }

    public void OutputSupportedEngines(IEnumerable<EngineName> engines)
    {
        // Prints a flat JSON array of the engines' JdbcString values.
        writeToStdOut(JsonSerializer.Serialize(engines.Select(x => x.JdbcString).ToArray()));
    }

    public void Report(PercentComplete value)
    {
        // Each update prints as {"Progress":{"Percent":...,"Message":...}} on its own line.
        writeToStdErr(JsonSerializer.Serialize(new {Progress = new { value.Percent, value.Message}})+ "\n");
    }
}

/*
 * Implements the get-metadata command, which builds the named engine, reads its metadata and
 * outputs a CLI-facing form of it. ConvertData turns the engine's SupportedOperations flags into a
 * list of command names, keeping only the commands whose required operations are all supported.
 * The engine's object types and per-command options are passed through unchanged.
 */
using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Telemetry;
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class GetMetadataCommand : RgCommand
{
    public GetMetadataCommand(Dependencies dependencies) : base(dependencies, "get-metadata",
        "Prints useful details about the specified engine implementation")
    {
        AddArgument(new Argument<string>("engineName",
            "Specify the comparison engine to retrieve details for. See the list-engines command for a list of available engines"));
        Handler = CommandHandler.Create((Func<string, Task>) GetMetadataHandler);
    }

    private async Task GetMetadataHandler(string engineName)
    {
        // The work is synchronous, so the lambda returns a completed task instead of being async.
        await WithUsageReporting(() =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var engine = new EngineName(engineName);
            EngineNameForUsageReporting = engine;
            var engineMetadata = EngineBuilder.Build(logger, engine).GetMetadata();
            outputter.OutputEngineMetadata(ConvertData(engineMetadata));
            return Task.FromResult(FurData.None);
        });
    }

    private CliEngineMetadata ConvertData(EngineMetadata engineMetadata)
    {
        var operations = new List<string>();
        // Some commands need several engine operations, so their flags are combined with |. The
        // output list keeps the order of this table.
        foreach (var (name, flag) in new[]
                 {
                     ("model-default", SupportedOperations.ModelDefault),
                     ("model-live", SupportedOperations.ModelLive),
                     ("model-folder", SupportedOperations.ModelFolder),
                     ("compare", SupportedOperations.Compare),
                     ("generate-script", SupportedOperations.GenerateScript |
                                         SupportedOperations.ModelFile),
                     ("generate-folder", SupportedOperations.GenerateFolder |
                                         SupportedOperations.ModelFile),
                     ("generate-patch", SupportedOperations.GenerateGoalFolder |
                                        SupportedOperations.ModelFolder |
                                        SupportedOperations.ModelFile),
                     ("apply-patch", SupportedOperations.GenerateGoalFolder |
                                     SupportedOperations.ModelFolder |
                                     SupportedOperations.ModelFile),
                     ("run-script", SupportedOperations.RunScript)
                 })
        {
            // HasFlag on a combined value requires every bit. For example, an engine with
            // GenerateGoalFolder and ModelFile but not ModelFolder gets neither generate-patch nor
            // apply-patch listed, while generate-folder still needs GenerateFolder as well.
            if (engineMetadata.SupportedOperations.HasFlag(flag))
                operations.Add(name);
        }

        // Only the operations are converted; the object types and OptionsPerCommand are handed to
        // CliEngineMetadata as they come from the engine.
        return new CliEngineMetadata(
            operations.ToArray(), engineMetadata.ObjectTypes, engineMetadata.OptionsPerCommand);
    }
}

/*
 * Implements the list-engines command, which outputs the engine names reported by
 * EngineBuilder.SupportedEngines inside usage reporting.
 */
using ZalriLio.GarvoRia.Telemetry;
using System.CommandLine.NamingConventionBinder;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class ListEnginesCommand : RgCommand
{
    public ListEnginesCommand(Dependencies dependencies) : base(dependencies, "list-engines",
        "List all supported engine names")
    {
        Handler = CommandHandler.Create((Func<Task>) ListEnginesHandler);
    }

    private async Task ListEnginesHandler() =>
        await WithUsageReporting(() =>
        {
            var outputter = LoggerFactory.GetOutputter();
            // No engine is built here, so EngineNameForUsageReporting is never set by this
            // command.
            outputter.OutputSupportedEngines(EngineBuilder.SupportedEngines());
            return Task.FromResult(FurData.None);
        });
}

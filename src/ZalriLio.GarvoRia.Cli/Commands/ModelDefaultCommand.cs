/*
 * Implements the model-default command. It builds the engine for the given name, asks it for the
 * default model of a newly created database using the parsed generic options, and outputs the
 * serialized model contents. Progress is reported at 10 and at 90.
 */
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class ModelDefaultCommand : RgCommand
{
    public ModelDefaultCommand(Dependencies dependencies) : base(dependencies, "model-default",
        "Generates the default model for a newly-created database")
    {
        AddArgument(new Argument<string>("engineName",
            "Specify the comparison engine to use. See the list-engines command for a list of available engines"));

        // The handler is assigned before the option is added. The binder still finds the option
        // parameter by name when the command runs.
        Handler = CommandHandler.Create((Func<string, string[], Task>) ModelHandler);
        AddOption(CommonOptions.Option);
    }

    private async Task ModelHandler(string engineName, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            const byte generateModel = 10;
            const byte outputGenerated = 90;

            var engine = new EngineName(engineName);
            EngineNameForUsageReporting = engine;
            ICompareEngine compareEngine = EngineBuilder.Build(logger, engine);
            progress.Report(new PercentComplete(generateModel, "Generating default model"));
            // ModelDefault is called through the ICompareEngine interface and receives the whole
            // parsed options object, not a deployment-options copy.
            var defaultDatabase = await compareEngine.ModelDefault(CommonOptions.ParseGenericOptions(option));

            progress.Report(new PercentComplete(outputGenerated, "Model complete. Writing to output"));
            outputter.OutputSerializedModel(defaultDatabase.FileContents.Contents);
            // The model's FurData is returned so that WithUsageReporting can use it.
            return defaultDatabase.FurData;
        });
    }
}

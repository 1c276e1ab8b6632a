/*
 * Implements the model-folder command, which deserializes a model from a folder of JSON object
 * files and outputs it in serialized form. The engine is identified from the folder itself, then
 * built and asked to model the folder with the parsed options. Progress runs 0, 10, then the 15–90
 * band while the folder is modelled, and finally 95.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class ModelFolderCommand : RgCommand
{
    public ModelFolderCommand(Dependencies dependencies) : base(dependencies, "model-folder",
        "Deserializes a model from the given folder")
    {
        AddArgument(new Argument<string>("folder",
            description: "The folder containing the json object model file(s)"));
        AddOption(CommonOptions.Option);


        Handler = CommandHandler.Create((Func<string, string[], Task>) ModelFolderHandler);
    }

    private async Task ModelFolderHandler(string folder, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            const byte generateModel = 90;
            const byte outputGenerated = 95;
            
            progress.Report(new PercentComplete(0, "Identifying engine"));
            // FromFolder runs on the raw path before AssertExists is called on it below, so for a
            // missing folder the failure may come from engine identification rather than from the
            // existence check.
            var engine = EngineIdentification.FromFolder(folder);
            EngineNameForUsageReporting = engine;
            var compareEngine = EngineBuilder.Build(logger, engine);
            progress.Report(new PercentComplete(10, "Populating model from folder"));

            var result = await compareEngine.ModelFolder(new FolderPath(folder).AssertExists(),
                CommonOptions.ParseGenericOptions(option),
                progress.Partition(15, generateModel));

            progress.Report(new PercentComplete(outputGenerated, "Model complete. Writing to output"));
            // Only the model's FileContents.Contents are written out; the model's FurData is
            // returned for usage reporting.
            outputter.OutputSerializedModel(result.FileContents.Contents);

            return result.FurData;
        });
    }
}

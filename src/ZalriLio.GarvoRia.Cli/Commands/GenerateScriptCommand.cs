/*
 * Implements the generate-script command, which compares two JSON model files and outputs a
 * deployment script that makes the target match the source. Both files are checked to exist, and
 * both must name the same engine before that engine is built. Each file is modelled with default
 * generic options. The engine then generates the script from the two models, using the user's
 * options and object selection. Progress is reported at 5, 10 and 20, then in the 30–90 band while
 * the script is generated, and finally at 95 before the script is written out.
 */
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;
using static ZalriLio.GarvoRia.Error.SensitiveString;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class GenerateScriptCommand : RgCommand
{
    public GenerateScriptCommand(Dependencies dependencies) : base(dependencies, "generate-script",
        "Output a script to make the target database match the source")
    {
        AddArgument(new Argument<string>("sourceJsonFilePath", "The source JSON model to use in the comparison"));
        AddArgument(new Argument<string>("targetJsonFilePath", "The target JSON model to use in the comparison"));
        AddOption(CommonOptions.Objects);
        AddOption(CommonOptions.ObjectsViaStdin);
        AddOption(CommonOptions.Option);
        // The parameter order here differs from GeneratePatchCommand's handler, which is harmless
        // because the binder matches parameters by name, not by position.
        Handler = CommandHandler.Create((Func<string, string, string[], string[], bool, Task>) GenerateScriptHandler);
    }

    private async Task GenerateScriptHandler(string sourceJsonFilePath, string targetJsonFilePath, string[] objects,
        string[] option, bool objectsViaStdin)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            const byte verifyingEngines = 5;
            const byte generatingSourceModel = 10;
            const byte generatingTargetModel = 20;
            const byte generateModelHigh = 90;
            const byte scriptGenerated = 95;

            const string verifyingEnginesNote = "Verifying source and target engines";
            const string generatingSourceModelNote = "Generating source model from file";
            const string generatingTargetModelNote = "Generating target model from file";
            const string scriptGeneratedNote = "Script generated";

            // Both paths are asserted before any progress is reported, so a missing file fails
            // before any work starts.
            var sourceJsonFile = new FilePath(sourceJsonFilePath).AssertExists();
            var targetJsonFile = new FilePath(targetJsonFilePath).AssertExists();
            progress.Report(new PercentComplete(verifyingEngines, verifyingEnginesNote));
            var engineSource = EngineIdentification.FromModelJsonFile(sourceJsonFile);
            var engineTarget = EngineIdentification.FromModelJsonFile(targetJsonFile);
            // Because both engines come from model files, the error is raised without building or
            // modelling anything.
            if (engineSource != engineTarget)
                throw new RgcException(ErrorCode.InconsistentEngineTypes,
                    KnownSafe("Cannot deploy between different database types"));
            EngineNameForUsageReporting = engineSource;
            var engine = EngineBuilder.Build(logger, engineSource);
            var givenOptions = CommonOptions.ParseGenericOptions(option);
            objects = GetObjects(objectsViaStdin, objects);
            // An empty selection becomes null rather than an empty array. The parsed Options
            // replace those in the defaults.
            var options = GenericDeploymentOptions.Default with
            {
                SelectedDifferenceIds = objects.Any() ? objects : null, Options = givenOptions.Options
            };

            progress.Report(new PercentComplete(generatingSourceModel, generatingSourceModelNote));
            // Both models are read with GenericOptions.Default. The parsed options and the
            // selection reach only GenerateScript.
            var sourceModel = await engine.ModelFile(sourceJsonFile, GenericOptions.Default);
            progress.Report(new PercentComplete(generatingTargetModel, generatingTargetModelNote));
            var targetModel = await engine.ModelFile(targetJsonFile, GenericOptions.Default);

            var scriptGenerationResult =
                await engine.GenerateScript(sourceModel, targetModel, options, progress.Partition(30, generateModelHigh));
            progress.Report(new PercentComplete(scriptGenerated, scriptGeneratedNote));
            outputter.OutputDeploymentScript(scriptGenerationResult.DeploymentScript);
            // The generation result's FurData is handed back to WithUsageReporting, whereas the
            // generate-patch command returns FurData.None.
            return scriptGenerationResult.FurData;
        });
    }
}

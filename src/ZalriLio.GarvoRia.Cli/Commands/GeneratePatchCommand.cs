/*
 * Implements the generate-patch command by turning a source JSON model into the folder that should
 * result, then diffing it against the real target folder. The engine is first identified from both
 * the source file and the target folder, and the two must match. The target folder is modelled,
 * and the engine generates the goal folder's scripts from the source model and the target's file
 * contents. Those scripts are written into a temporary folder, which is compared with the target
 * to produce the patch that gets output. Progress moves through fixed bands: 5, then 20–40, 41–60,
 * 61–80 and 81–95, ending at 100.
 */
using ZalriLio.GarvoRia.Cli.FileSupport;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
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

public class GeneratePatchCommand : RgCommand
{
    public GeneratePatchCommand(Dependencies dependencies) : base(dependencies, "generate-patch",
        "Outputs a set of folder actions to be applied to the target folder")
    {
        AddArgument(new Argument<string>("sourceJsonFilePath", "Path to the source JSON model file"));
        AddArgument(new Argument<string>("targetFolder", "Path to the target folder that will be updated"));
        AddOption(CommonOptions.Objects);
        AddOption(CommonOptions.ObjectsViaStdin);
        AddOption(CommonOptions.Option);
        // NamingConventionBinder matches these delegate parameters to the arguments and options by
        // name, so renaming a handler parameter breaks binding even if the types still line up.
        Handler = CommandHandler.Create((Func<string, string, string[], bool, string[], Task>) GeneratePatchHandler);
    }

    private async Task GeneratePatchHandler(string sourceJsonFilePath, string targetFolder, string[] objects,
        bool objectsViaStdin, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            const int generateSourceModel = 5;
            const string readingSourceModelNote = "Reading source model from ";
            const int patchGenerated = 100;
            const string patchGeneratedNote = "Patch generated";

            // The source file's existence is asserted before its engine is read, but FromFolder
            // runs on the raw target path; the target's existence is only asserted later, when it
            // is modelled.
            var sourceJsonFile = new FilePath(sourceJsonFilePath).AssertExists();
            var engineFromSource = EngineIdentification.FromModelJsonFile(sourceJsonFile);
            var engineFromTarget = EngineIdentification.FromFolder(targetFolder);
            // Engines are compared before any engine is built, so a source model for one database
            // type is never applied to a folder of another type.
            if (engineFromSource != engineFromTarget)
                throw new RgcException(ErrorCode.InconsistentEngineTypes,
                    KnownSafe("Cannot deploy between different database types"));
            EngineNameForUsageReporting = engineFromSource;
            objects = GetObjects(objectsViaStdin, objects);
            // An empty selection becomes null in SelectedDifferenceIds rather than an empty array.
            // The same options, including that selection, go to every engine call below.
            var options = GenericDeploymentOptions.Default with
            {
                Options = CommonOptions.ParseGenericOptions(option).Options, SelectedDifferenceIds = objects.Any() ? objects : null
            };
            var engine = EngineBuilder.Build(logger, engineFromSource);

            progress.Report(new PercentComplete(generateSourceModel,
                readingSourceModelNote + sourceJsonFilePath));
            var sourceModel = await engine.ModelFile(sourceJsonFile, options);

            var targetModel = await engine.ModelFolder(new FolderPath(targetFolder).AssertExists(),
                options, progress.Partition(20, 40));

            var generationResult =
                await engine.GenerateGoalFolder(sourceModel, targetModel.FileContents, options, progress.Partition(41, 60));

            // The using declaration keeps the temporary folder alive until the lambda ends, so it
            // is disposed only after the comparison and output that read from it.
            using var tmpFolder = TempFolder.Create(logger);
            var totalScripts = generationResult.Scripts.Count;
            // Each script write counts one step towards totalScripts within the 61–80 band, with
            // reporting throttled.
            var scriptsProgress =
                progress.Partition(61, 80)
                    .CountUpToThrottled(totalScripts, numberSkipped => $"{numberSkipped} more files written. Next:");
            foreach (var (scriptPathUnderFolder, scriptContents) in generationResult.Scripts)
            {
                // Each script's path relative to the folder is turned into a file path under the
                // temporary folder, so the written tree mirrors the structure the target should
                // have.
                var fileName = GenerateFolderCommand.GetOrCreateDirectory(tmpFolder.Path, scriptPathUnderFolder);
                scriptsProgress.Report($"Writing to temporary file {fileName}");
                await File.WriteAllTextAsync(fileName, scriptContents);
            }

            // The generated temporary folder is passed first and the real target second, so the
            // output patch describes the changes from the target to the generated folder.
            var folderComparison = await FolderComparer.Compare(tmpFolder.Path, targetFolder,
                progress.Partition(81, 95));

            progress.Report(new PercentComplete(patchGenerated, patchGeneratedNote));
            outputter.OutputPatch(folderComparison);
            return FurData.None;
        });
    }
}

/*
 * Reads a JSON patch file, deserializes it into a Patch and hands it to FolderComparer.ApplyPatch,
 * which runs its file operations under the target folder; progress is reported before and after,
 * and no usage data is returned.
 */
using System.CommandLine;
using ZalriLio.GarvoRia.Cli.FileSupport;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.Reporting;
using System.Text.Json;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class ApplyPatchCommand : RgCommand
{
    public ApplyPatchCommand(Dependencies dependencies) : base(dependencies, "apply-patch",
        "Applies file operations that have been generated with generate-patch")
    {
        AddArgument(new Argument<string>("targetFolder",
            "Path to the target folder where operations should be performed"));
        AddArgument(new Argument<string>("patchFile", "A file containing patch operations to be performed"));

        Handler = System.CommandLine.NamingConventionBinder.CommandHandler.Create<string, string>(
            ApplyPatchHandler
        );
    }

    private async Task ApplyPatchHandler(string targetFolder, string patchFile)
    {
        await WithUsageReporting(async () =>
        {
            LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            progress.Report(new PercentComplete(0, "Deserializing patch"));
            // The whole patch file is read into memory first, so a missing or unreadable file
            // fails here, before any file under the target folder is touched.
            var patchJson = await File.ReadAllTextAsync(patchFile);
            var patch = JsonSerializer.Deserialize<Patch>(patchJson);

            // The sub-reporter from Partition(5, 95) goes to the patch application, whose counted
            // steps fall between the 0 and 100 reports around it.
            var progressApplying = progress.Partition(5, 95);
            FolderComparer.ApplyPatch(patch, targetFolder, progressApplying);
            
            progress.Report(new PercentComplete(100, "Patch applied"));

            return Telemetry.FurData.None;
        });
    }
}

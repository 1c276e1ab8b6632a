/*
 * Writes a JSON model out as a folder of script files. The engine is identified from the model
 * file and builds the model and the script collection. Each script is then written to a path under
 * the output folder, after a check that the path stays inside that folder.
 */
using System.CommandLine;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli.Commands;

public class GenerateFolderCommand : RgCommand
{
    public GenerateFolderCommand(Dependencies dependencies) : base(dependencies, "generate-folder",
        "Writes out the provided model as a scripts folder")
    {
        AddArgument(new Argument<string>("model", "Path to the JSON model to write to the folder"));
        AddArgument(new Argument<string>("outputFolder", "The output folder to use"));
        AddOption(CommonOptions.Option);

        Handler = System.CommandLine.NamingConventionBinder.CommandHandler.Create<string, string, string[]>(
            GenerateFolderHandler
        );    
    }

    private async Task GenerateFolderHandler(string model, string outputFolder, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();
            
            var modelPath = new FilePath(model).AssertExists();
            
            var engineName = EngineIdentification.FromModelJsonFile(modelPath);
            EngineNameForUsageReporting = engineName;

            var engine = EngineBuilder.Build(logger, engineName);

            var genericOptions = CommonOptions.ParseGenericOptions(option);
            var file = await engine.ModelFile(modelPath, genericOptions);
            var scriptCollection = await engine.GenerateFolder(file, genericOptions, progress);

            // Each script name is resolved against the output folder; existing files are
            // overwritten, and a name repeated in the collection leaves the last contents written.
            foreach (var (scriptName, contents) in scriptCollection.Scripts)
            {
                await File.WriteAllTextAsync(GetOrCreateDirectory(outputFolder, scriptName), contents);
            }

            return FurData.None;
        });
    }

    /// <summary>
    /// Rejects a script name that resolves to the output folder itself, to its parent, to anywhere
    /// above it, or onto a different root. For example "../x.sql" against "out" resolves outside
    /// and throws, while "Tables/t.sql" gives "out/Tables/t.sql" and its Tables directory is
    /// created.
    /// </summary>
    internal static string GetOrCreateDirectory(string outputFolder, string scriptName)
    {
        var filename = Path.Combine(outputFolder, scriptName);
        // An empty output folder is checked against the current directory.
        var root = Path.GetFullPath(string.IsNullOrEmpty(outputFolder) ? "." : outputFolder);
        var relative = Path.GetRelativePath(root, Path.GetFullPath(filename));
        if (relative == "." || relative == ".." ||
            relative.StartsWith(".." + Path.DirectorySeparatorChar) ||
            Path.IsPathRooted(relative))
        {
            throw new InvalidOperationException($"Script {scriptName} is not inside {outputFolder}");
        }

        var folder = Path.GetDirectoryName(filename);

        if (folder != null)
        {
            Directory.CreateDirectory(folder);
        }

        return filename;
    }
}

/*
 * Builds and applies file-level patches between two model folders. Compare lists model.json at the
 * top level and every .rgm file at any depth in both folders. It then classifies each relative
 * path as a creation, deletion or modification, so that applying the result to the target folder
 * makes its files match the source. ApplyPatch runs the creations, then the deletions, then the
 * modifications, and resolves every path through the same containment check, rejecting any that
 * resolves outside the root.
 */
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.Reporting;
using System.Linq;

namespace ZalriLio.GarvoRia.Cli.FileSupport;

public static class FolderComparer
{
    public static async Task<Patch> Compare(string sourceFolder, string targetFolder, IRgcProgressReporter progress)
    {
        var sourceFiles = ListFiles(sourceFolder);
        var targetFiles = ListFiles(targetFolder);

        // The set collapses paths present in both folders, so each path is processed once.
        var allFiles = new HashSet<string>(sourceFiles.Concat(targetFiles));

        var creations = new List<FileToCreate>();
        var deletions = new List<FileToDelete>();
        var modifications = new List<FileToModify>();

        var pathCountProgress = progress.CountUpToThrottled(
            allFiles.Count,
            numberSkipped => $"{numberSkipped} more operations added. Next:");

        foreach (var relativePath in allFiles)
        {
            var sourceFilename = Path.Combine(sourceFolder, relativePath);
            var targetFilename = Path.Combine(targetFolder, relativePath);

            // A path missing from the source is deleted from the target, and one missing from the
            // target is created with the source's text. Where both exist, the source text replaces
            // the target only when the two differ by ordinal string comparison.
            if (!File.Exists(sourceFilename))
            {
                pathCountProgress.Report("Adding deletion of " + targetFilename + " to patch");
                deletions.Add(new FileToDelete(relativePath));
            }
            else if (!File.Exists(targetFilename))
            {
                pathCountProgress.Report("Adding creation of " + targetFilename + " to patch");
                var source = await File.ReadAllTextAsync(sourceFilename);
                creations.Add(new FileToCreate(relativePath, source));
            }
            else
            {
                var source = await File.ReadAllTextAsync(sourceFilename);
                var target = await File.ReadAllTextAsync(targetFilename);

                if (source != target)
                {
                    pathCountProgress.Report("Adding modification of " + targetFilename + " to patch");
                    modifications.Add(new FileToModify(relativePath, source));
                }
                else
                {
                    pathCountProgress.Report("No modification of " + targetFilename + " required");
                }
            }
        }

        return new Patch(creations.ToArray(), deletions.ToArray(), modifications.ToArray());
    }

    /// <summary>
    /// Paths are returned relative to the folder, so the same key names the file in both folders.
    /// </summary>
    private static IEnumerable<string> ListFiles(string folder)
    {
        return Directory.GetFiles(folder, "*.rgm", SearchOption.AllDirectories)
            .Union(Directory.GetFiles(folder, "model.json", SearchOption.TopDirectoryOnly))
            .Select(x => Path.GetRelativePath(folder, x));
    }

    public static void ApplyPatch(
        Patch patch,
        string rootPath,
        IRgcProgressReporter progress)
    {
        // The total feeds the throttled counter, which counts one step per operation across all
        // three kinds.
        var totalOperationCount = patch.Creations.Length + patch.Deletions.Length + patch.Modifications.Length;

        var throttledCountUpProgress = progress.CountUpToThrottled(
            totalOperationCount,
            numberSkipped => $"{numberSkipped} more operations applied. Next:");

        foreach (var (path, contents) in patch.Creations)
        {
            var filename = GetOrCreateDirectory(rootPath, path);
            throttledCountUpProgress.Report($"Creating {filename}");
            File.WriteAllText(filename, contents);
        }

        foreach (var deletion in patch.Deletions)
        {
            var filename = CombineWithinRoot(rootPath, deletion.Path);
            throttledCountUpProgress.Report($"Deleting {filename}");
            File.Delete(filename);
        }

        foreach (var (path, contents) in patch.Modifications)
        {
            var filename = CombineWithinRoot(rootPath, path);
            throttledCountUpProgress.Report($"Modifying {filename}");
            File.WriteAllText(filename, contents);
        }
    }

    /// <summary>
    /// Throws for a path that resolves to the root itself, its parent or above, or a different
    /// root; with root "/r", "../x.rgm" throws. The check on ".." plus a separator still allows
    /// names such as "..data.rgm".
    /// </summary>
    private static string CombineWithinRoot(string rootPath, string path)
    {
        var filename = Path.Combine(rootPath, path);
        var root = Path.GetFullPath(string.IsNullOrEmpty(rootPath) ? "." : rootPath);
        var relative = Path.GetRelativePath(root, Path.GetFullPath(filename));
        if (relative == "." || relative == ".." ||
            relative.StartsWith(".." + Path.DirectorySeparatorChar) ||
            Path.IsPathRooted(relative))
        {
            throw new InvalidOperationException($"Path {path} is not inside {rootPath}");
        }

        return filename;
    }

    private static string GetOrCreateDirectory(string rootPath, string path)
    {
        var filename = CombineWithinRoot(rootPath, path);
        var folder = Path.GetDirectoryName(filename);

        if (folder != null)
        {
            Directory.CreateDirectory(folder);
        }

        return filename;
    }
}

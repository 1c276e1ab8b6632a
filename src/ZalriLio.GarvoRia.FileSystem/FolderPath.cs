/*
 * Folder counterpart of FilePath: resolves the path to its full form and returns an
 * ExistingFolderPath if a directory exists there, else throws.
 */
using System.IO;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.FileSystem;

public record FolderPath(string Value)
{
    public ExistingFolderPath AssertExists()
    {
        var fullPath = Path.GetFullPath(Value);
        // A regular file at this path does not count, because Directory.Exists is true only for
        // directories.
        return Directory.Exists(fullPath)
            ? new ExistingFolderPath(fullPath)
            : throw new RgcException(ErrorCode.InputFileNotFound,
                SensitiveString.From($"Expected folder at {fullPath} to exist, but couldn't find it."));
    }
}

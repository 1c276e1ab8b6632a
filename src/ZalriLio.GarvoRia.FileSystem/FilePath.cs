/*
 * Wraps a file path that may be relative and checks it against the disk. A found file becomes an
 * ExistingFilePath holding the resolved full path; a missing one raises an RgcException.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.FileSystem;

public record FilePath(string Value)
{
    public ExistingFilePath AssertExists()
    {
        // Relative input is resolved against the current working directory, so both the result and
        // the error message carry the absolute path.
        var fullPath = Path.GetFullPath(Value);
        return File.Exists(fullPath)
            ? new ExistingFilePath(fullPath)
            : throw new RgcException(ErrorCode.InputFileNotFound,
                SensitiveString.From($"Expected file at {fullPath} to exist, but couldn't find it."));
    }

    /// <summary>
    /// Tells nullable analysis that a non-null string always yields a non-null FilePath.
    /// </summary>
    [return: NotNullIfNotNull("value")]
    public static FilePath? From(string? value) => value == null ? null : new(value);
}

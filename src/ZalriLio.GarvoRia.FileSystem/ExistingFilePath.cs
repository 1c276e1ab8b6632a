/*
 * Record holding a full file path that FilePath.AssertExists found on disk.
 */
namespace ZalriLio.GarvoRia.FileSystem;

public record ExistingFilePath(string Value);

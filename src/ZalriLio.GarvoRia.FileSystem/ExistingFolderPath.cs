/*
 * Record holding a full folder path that FolderPath.AssertExists found on disk.
 */
namespace ZalriLio.GarvoRia.FileSystem;

public record ExistingFolderPath(string Value);

/*
 * Groups file changes: creations that carry new contents, deletions given only by path, and
 * modifications.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record Patch(FileToCreate[] Creations, FileToDelete[] Deletions, FileToModify[] Modifications);

public record FileToDelete(string Path);
public record FileToCreate(string Path, string NewContents);

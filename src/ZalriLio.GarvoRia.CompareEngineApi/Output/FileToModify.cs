/*
 * Pairs a file path with the new contents for that file.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record FileToModify(string Path, string NewContents);

/*
 * Holds three string lists for a folder comparison: creations, deletions and modifications.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record FolderDiff(string[] Creations, string[] Deletions, string[] Modifications);

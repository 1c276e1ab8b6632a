/*
 * Summarizes a patch by listing, for each kind of change, the paths of files created, modified or
 * deleted.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record PatchSummary(
    PatchSummaryFile[] Creations,
    PatchSummaryFile[] Modifications,
    PatchSummaryFile[] Deletions);

public record PatchSummaryFile(string Path);

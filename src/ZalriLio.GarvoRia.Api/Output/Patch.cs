/*
 * Groups file creations, deletions and modifications as three separate arrays in one record.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Output;

[PublicAPI]
public record Patch(FileToCreate[] Creations, FileToDelete[] Deletions, FileToModify[] Modifications);

/*
 * Describes one file to create: its path and contents, which may be null.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Output;

[PublicAPI]
public record FileToCreate(string Path, string? NewContents);

/*
 * Names one file to delete by its path alone, carrying no contents.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Output;

[PublicAPI]
public record FileToDelete(string Path);

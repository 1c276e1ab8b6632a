/*
 * Pairs a file path with new contents, which, unlike creations, are non-nullable.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Output;

[PublicAPI]
public record FileToModify(string Path, string NewContents);

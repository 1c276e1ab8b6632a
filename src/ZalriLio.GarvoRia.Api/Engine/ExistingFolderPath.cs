/*
 * Wraps a folder path string in a distinct record type compared by value.
 */
namespace ZalriLio.GarvoRia.Api.Engine;

public record ExistingFolderPath(string Value);

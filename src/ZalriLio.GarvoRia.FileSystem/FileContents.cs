/*
 * Record that wraps text contents in one string, compared by value.
 */
namespace ZalriLio.GarvoRia.FileSystem;

public record FileContents(string Contents);

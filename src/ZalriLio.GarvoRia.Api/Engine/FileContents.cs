/*
 * Wraps file contents as a string in a distinct record type compared by value.
 */
namespace ZalriLio.GarvoRia.Api.Engine;

public record FileContents(string Contents);

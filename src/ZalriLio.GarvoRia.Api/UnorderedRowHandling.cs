/*
 * Picks whether unordered rows are ignored or raise an error.
 */
namespace ZalriLio.GarvoRia.Api;

public enum UnorderedRowHandling
{
    Ignore,
    Error
}

/*
 * Outcome of comparing one item between a source and a target.
 */
namespace ZalriLio.GarvoRia.Api.Comparison;

public enum DifferenceType
{
    OnlyInSource,
    OnlyInTarget,
    Different,
    Equal,
}

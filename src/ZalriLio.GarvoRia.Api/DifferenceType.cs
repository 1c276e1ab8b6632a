/*
 * Four ways an object can compare between a source and a target.
 */
namespace ZalriLio.GarvoRia.Api;

public enum DifferenceType
{
    OnlyInSource,
    OnlyInTarget,
    Different,
    Equal
}

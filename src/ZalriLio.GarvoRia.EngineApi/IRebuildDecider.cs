/*
 * Decides whether a changed object is altered, rebuilt or needs a table rebuild. The decision is
 * based either on the object's own difference or on a dependency whose consumed object changed.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IRebuildDecider
{
    RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference difference);
    RebuildDecision RequiresRebuild(Dependency dependency, DatabaseObjectPropertyDifference consumedObjectDiff);
}

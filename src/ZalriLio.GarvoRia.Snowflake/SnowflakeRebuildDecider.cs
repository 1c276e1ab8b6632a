/*
 * Decides rebuilds for Snowflake by always allowing an alter. Both overloads return
 * RebuildDecision.CanAlter regardless of input: one handles an object's own property difference,
 * and the other handles a change reached through a dependency.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Snowflake.Model;
using ZalriLio.GarvoRia.Snowflake;

namespace ZalriLio.GarvoRia.Snowflake;

public class SnowflakeRebuildDecider : IRebuildDecider
{
    public RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference difference,
        RebuildDecisionContext context, IRgcFeatureFlags featureFlags)
    {
        return RebuildDecision.CanAlter();
    }

    /// <summary>
    /// The consumer is altered even when consumedObjectIsBeingRebuilt is true.
    /// </summary>
    public RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference consumerObjectDiff,
        Dependency dependency, DatabaseObjectPropertyDifference consumedObjectDiff, RebuildDecisionContext context,
        bool consumedObjectIsBeingRebuilt)
    {
        return RebuildDecision.CanAlter();
    }
}

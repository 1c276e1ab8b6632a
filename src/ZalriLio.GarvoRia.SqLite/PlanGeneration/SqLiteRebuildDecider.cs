using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite.PlanGeneration;

/// <summary>
/// SQLite cannot alter a column, so a changed column is dropped and added again; its data is lost.
/// Everything else is altered.
/// </summary>
public class SqLiteRebuildDecider : IRebuildDecider
{
    public RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference difference,
        RebuildDecisionContext context, IRgcFeatureFlags featureFlags)
    {
        if (difference.ObjectType == SqLiteObjectTypes.OTColumn)
        {
            return RebuildDecision.NeedsRebuild("SQLite has no ALTER COLUMN");
        }

        return RebuildDecision.CanAlter();
    }

    /// <summary>
    /// No dependencies are recorded for SQLite, so this is not reached with any; it never forces a
    /// rebuild.
    /// </summary>
    public RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference consumerObjectDiff,
        Dependency dependency, DatabaseObjectPropertyDifference consumedObjectDiff, RebuildDecisionContext context,
        bool consumedObjectIsBeingRebuilt)
    {
        return RebuildDecision.CanAlter();
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

#nullable enable

public partial interface IRebuildDecider
{
    /// <summary>
    /// Decides whether a difference for a specific database object can be (or must be) handled by the generic 
    /// comparison engine machinery (which only supports ALTER operations currently), or is necessarily destructive
    /// (requiring DROP/CREATE, potentially preceded by persisting and followed by repersisting of data).
    /// </summary>
    RebuildDecision RequiresRebuild(
        DatabaseObjectPropertyDifference difference,
        RebuildDecisionContext context,
        IRgcFeatureFlags featureFlags);

    /// <summary>
    /// Decides whether a difference for a specific database object (the consuming object)
    /// depending on another (the consumed object) can be (or must be) handled by the generic
    /// comparison engine machinery (which only supports ALTER operations currently), or is 
    /// necessarily destructive (requiring DROP/CREATE, potentially preceded by persisting 
    /// and followed by repersisting of data).
    /// </summary>
    /// <param name="consumerObjectDiff">The object being asked to alter</param>
    /// <param name="dependency">The exact nature of the dependency...</param>
    /// <param name="consumedObjectDiff">The object being depended upon</param>
    /// <param name="context">Useful additional context</param>
    /// <returns>A decision for whether a difference for a consuming object can (or needs to) be handled by ALTER for a specific dependency it depends upon.  
    /// For example, a computed column may depend on which column it inherits its type from...</returns>
    RebuildDecision RequiresRebuild(
        DatabaseObjectPropertyDifference consumerObjectDiff,
        Dependency dependency,
        DatabaseObjectPropertyDifference consumedObjectDiff,
        RebuildDecisionContext context,
        // Indicates whether the consumed thing will be being rebuilt (i.e. we will need to build its replacement and rebind)
        bool consumedObjectIsBeingRebuilt
    );
}

public record RebuildDecisionContext(
    PropertyBagDifference DatabaseLevelProperties
);

/// <summary>
/// Base implementation of the rebuild logic - all we know in this layer are actual
/// comparands (i.e. instantiations of NamedProperty in a  Implementations will need to wrap these...
/// </summary>
public abstract class BaseRebuildDecider : IRebuildDecider
{
    /// <summary>
    /// Each engine must decide for a single difference. Only this overload receives the feature
    /// flags.
    /// </summary>
    public abstract RebuildDecision RequiresRebuild(
        DatabaseObjectPropertyDifference difference,
        RebuildDecisionContext context,
        IRgcFeatureFlags featureFlags
    );

    /// <summary>
    /// Default for dependency-driven decisions. Only a schema-binding dependency on an object that
    /// is being rebuilt forces a rebuild, and every other case stays alterable. Overrides can add
    /// engine-specific rules.
    /// </summary>
    public virtual RebuildDecision RequiresRebuild(
        DatabaseObjectPropertyDifference consumerObjectDiff,
        Dependency dependency,
        DatabaseObjectPropertyDifference consumedObjectDiff,
        RebuildDecisionContext context,
        bool consumedObjectIsBeingRebuilt
    )
    {
        // Only makes an actual difference when the consumed object is being rebuilt...
        if (dependency.DependencyType == DependencyType.SchemaBinding
             && consumedObjectIsBeingRebuilt)
        {
            // The reason names the consumed object, so the rebuild can be traced back to the
            // dependency.
            return RebuildDecision.NeedsRebuild($"it depends on {dependency.Consumes.AsBigObjectName()}");
        }

        // This covers other dependency types, and also a schema-bound object whose consumed object
        // stays in place.
        return RebuildDecision.CanAlter();
    }
}

/// <param name="BindTarget">If supplied, gives a hint as to what should be bound...</param>
public record RebuildDecision(
    RebuildDecisionType Type,
    String? Because,
    ObjectReference? BindTarget = null
)
{
    /// <summary>
    /// CanAlter and CanUnbindRebind carry no reason. Only CanUnbindRebind sets a BindTarget, and
    /// the other factories leave it null.
    /// </summary>
    public static RebuildDecision CanAlter() => new(RebuildDecisionType.CanAlter, null);
    public static RebuildDecision CanUnbindRebind(ObjectReference bindTarget) => new(RebuildDecisionType.CanUnbindRebind, null, bindTarget);
    /// <summary>
    /// The reason is optional here, while both table rebuild variants require one.
    /// </summary>
    public static RebuildDecision NeedsRebuild(string? because = null) => new(RebuildDecisionType.NeedsRebuild, because);
    public static RebuildDecision NeedsTableRebuild(string because) => new(RebuildDecisionType.NeedsTableRebuild, because);
    public static RebuildDecision NeedsTableDoubleRebuild(string because) => new(RebuildDecisionType.NeedsTableDoubleRebuild, because);
}

/*
 * Wraps an inner plan generator and turns some of its plain alter steps into rebuilds. It first
 * asks the inner generator for steps, then asks the rebuild decider about each altered object, and
 * walks a consumer graph so that objects depending on a changed object are also checked. It keeps
 * one decision per object reference, merging them when an object is reached more than once. Steps
 * on a rebuilt object or its descendants are removed, and each decision is then expanded into a
 * step sequence: drop and create, a table rebuild through a recovery table, a double table
 * rebuild, or unbind and rebind.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Reporting;
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.Error.SensitiveString;
using RebuildDecision = ZalriLio.GarvoRia.DbSpecificInterfaces.RebuildDecision;
using RebuildDecisionContext = ZalriLio.GarvoRia.DbSpecificInterfaces.RebuildDecisionContext;

namespace ZalriLio.GarvoRia.PlanGeneration;

internal sealed class RebuildPlanGenerator(
    IRgcLogger logger,
    IRebuildDecider rebuildDecider,
    IPlanGenerator next,
    IRgcFeatureFlags featureFlags)
    : IPlanGenerator

{
    private readonly IRgcLogger _logger = logger;
    private readonly IRebuildDecider _rebuildDecider = rebuildDecider;
    private readonly IPlanGenerator _next = next;
    private readonly IRgcFeatureFlags _featureFlags = featureFlags;
    /// <summary>
    /// Starts at 1 and is incremented by every table rebuild or double rebuild as it is generated.
    /// It is never reset, so later Plan calls on the same instance continue the count, e.g.
    /// RG_Recovery_3_Orders after two earlier rebuilds.
    /// </summary>
    private int _recoveryTableNameIndex = 1;

    public IEnumerable<PlanStep> Plan(
        DatabaseDifference differences,
        DeploymentOptions options,
        IDependencies sourceDependencies,
        IDependencies targetDependencies,
        IRgcProgressReporter progress)
    {
        // The inner generator reports into the first 80% of the progress range. The array is
        // materialized because the steps are scanned again when finding rebuilds, when filtering,
        // and once per rebuilt object.
        var stepsWithoutRebuilds = _next
            .Plan(differences, options, sourceDependencies, targetDependencies, progress.Partition(0, 80)).ToArray();

        progress.Report(new PercentComplete(85, "Finding required rebuilds"));
        var consumerGraph = DifferenceConsumerGraphBuilder.Build(differences.Objects, sourceDependencies, options,
            _logger);
        var context = new RebuildDecisionContext(differences.DatabaseLevelProperties);
        // Returns every object that cannot simply be altered, keyed by reference, including
        // objects that only need unbind and rebind.
        var objectsToRebuild = FindObjectsToRebuild(stepsWithoutRebuilds, consumerGraph, context);
        var result = new List<PlanStep>();
        // Unbind and rebind decisions are left out here, so the original steps for those objects
        // stay in the plan and the unbind and rebind steps are added on top of them.
        var allRebuilds = objectsToRebuild
            .Where(x => x.Value.Type != RebuildDecisionType.CanUnbindRebind)
            .Select(x => x.Key)
            .ToHashSet();

        // A step is dropped when the object it refers to, or any of its ancestors, is being
        // rebuilt. For example, an alter on a child of a rebuilt table is removed because the
        // rebuild recreates the whole table.
        result.AddRange(stepsWithoutRebuilds.Where(inputStep =>
            !allRebuilds.Intersect(AncestorsAndSelf(inputStep.GetSingleObjectReferredToByPlanStep())).Any()));

        // The count excludes unbind and rebind objects, so with only those present the text still
        // reads "No rebuilds required".
        var statusText = allRebuilds.Count switch
        {
            0 => "No rebuilds required",
            1 => "Generating rebuild steps for 1 object",
            var n => $"Generating rebuild steps for {n} objects"
        };

        progress.Report(new PercentComplete(90, statusText));

        var containingDifferences =
            BuildDifferencesLookup.Run(differences.Objects);

        // Runs over every decision, including unbind and rebind, and appends each sequence after
        // the kept original steps.
        foreach (var (toRebuild, decision) in objectsToRebuild)
        {
            // These are the original steps on the rebuilt object or its descendants, the same
            // steps filtered out above. Only the table rebuild arms use them, recording them in
            // the drop step's TableRebuildInfo.
            var directlyContainedChanges = stepsWithoutRebuilds
                .Where(inputStep => AncestorsAndSelf(inputStep.GetSingleObjectReferredToByPlanStep())
                    .Contains(toRebuild))
                .ToArray();
            IEnumerable<PlanStep> items;
            switch (decision.Type)
            {
                case RebuildDecisionType.NeedsRebuild:
                    items = Rebuild(
                        containingDifferences[toRebuild],
                        targetDependencies,
                        toRebuild);
                    break;
                case RebuildDecisionType.NeedsTableRebuild:
                    items = TableRebuild(containingDifferences[toRebuild],
                        targetDependencies,
                        toRebuild,
                        [decision.Because],
                        directlyContainedChanges);
                    break;
                case RebuildDecisionType.NeedsTableDoubleRebuild:
                    items = TableDoubleRebuild(containingDifferences[toRebuild],
                        targetDependencies,
                        toRebuild,
                        [decision.Because],
                        directlyContainedChanges);
                    break;
                case RebuildDecisionType.CanUnbindRebind:
                    items = UnbindRebind(containingDifferences[toRebuild], decision.BindTarget);
                    break;
                default:
                    // CanAlter never reaches this loop because it is filtered out before decisions
                    // are stored, so only a decision type with no arm here throws.
                    throw UnhandledException(
                        $"Don't know how to generate rebuild steps for {KnownSafe(decision.Type.ToString())}");
            }

            result.AddRange(items);
        }

        return result;
    }

    /// <summary>
    /// Both steps use the reconstructed source object against the decider's bind target, unbinding
    /// first and then binding again.
    /// </summary>
    private IEnumerable<PlanStep> UnbindRebind(
        DatabaseObjectPropertyDifference diff,
        ObjectReference bindTarget)
    {
        var sourceObject = diff.ReconstructSourceObject();

        yield return new UnbindStep(sourceObject, bindTarget);
        yield return new RebindStep(sourceObject, bindTarget);
    }

    /// <summary>
    /// Yields the reference, then its parent, then the parent's parent, stopping after the first
    /// reference whose Parent() is null.
    /// </summary>
    private static IEnumerable<ObjectReference> AncestorsAndSelf(ObjectReference objectReference)
    {
        var current = objectReference;
        do
        {
            yield return current;
            current = current.Parent();
        } while (current != null);
    }

    /// <summary>
    /// Creates a recovery table from the source definition, copies data into it, drops the existing
    /// table, then renames the recovery table to the source name. Each step lists the one before it
    /// as a dependency. This is a lazy iterator, so the counter moves only when the sequence is
    /// enumerated, which the AddRange in Plan does right away.
    /// </summary>
    private IEnumerable<PlanStep> TableRebuild(
        DatabaseObjectPropertyDifference difference,
        IDependencies targetDependencies,
        ObjectReference reference,
        string[] reasons,
        IEnumerable<PlanStep> subObjectAlters)
    {
        // Both objects are reconstructed below, and the names come from the target, so either side
        // missing would leave the steps without an object.
        FailIf(difference.SourceReference == null || difference.TargetReference == null,
            KnownSafe(
                $"For table rebuilds we expect a source and target object to exist, but at least one was null"));
        var sourceObject = difference.ReconstructSourceObject();
        var targetObject = difference.ReconstructTargetObject();

        // FullName must hold exactly one name, or Single throws. Its first part is kept and its
        // last part is the table name, so with the counter at 2 and a table named Orders the
        // recovery table is RG_Recovery_2_Orders.
        var databaseName = targetObject.FullName.Single().Parts.First();
        var tableName = targetObject.FullName.Single().Parts.Last();
        var tempTableName = new ObjectName(databaseName, $"RG_Recovery_{_recoveryTableNameIndex}_{tableName}");
        _recoveryTableNameIndex++;

        // Child objects of the source table are re-parented too, so the recovery table is created
        // with sub-objects that belong to it and not to the real table.
        var sourceObjectWithTempTableName =
            RenameSourceTableInObjectReferences.Run(sourceObject, tempTableName);
        var differenceWithTempTableSourceName =
            RenameSourceTableInDifferenceReferences.Run(difference, tempTableName);

        var createTempTable = new CreateStep(sourceObjectWithTempTableName);
        var transferDataToTemp =
            new TransferDataStep(differenceWithTempTableSourceName, [createTempTable]);
        // The table's own alter comes after its sub-object alters. Attaching the list and the
        // reasons to the drop records which changes the rebuild takes the place of.
        var allSubObjectTargetChanges = subObjectAlters.Append(new AlterStep(difference)).ToArray();
        var dropSourceTable = new DropStep(
            targetObject,
            [transferDataToTemp],
            new TableRebuildInfo(allSubObjectTargetChanges, reasons));
        var renameTable =
            new RenameStep(sourceObjectWithTempTableName.FullName, sourceObject.FullName, [dropSourceTable]);

        yield return createTempTable;
        yield return transferDataToTemp;
        yield return dropSourceTable;
        yield return renameTable;
    }

    /// <summary>
    /// Differs from TableRebuild in that it does not rename. After the original table is dropped,
    /// the source table is created under its real name, data is copied back from the recovery
    /// table, and the recovery table is dropped.
    /// </summary>
    private IEnumerable<PlanStep> TableDoubleRebuild(
        DatabaseObjectPropertyDifference difference,
        IDependencies targetDependencies,
        ObjectReference reference,
        string[] reasons,
        IEnumerable<PlanStep> subObjectAlters)
    {
        FailIf(difference.SourceReference == null || difference.TargetReference == null,
            KnownSafe(
                $"For table rebuilds we expect a source and target object to exist, but at least one was null"));
        var sourceObject = difference.ReconstructSourceObject();
        var targetObject = difference.ReconstructTargetObject();

        var databaseName = targetObject.FullName.Single().Parts.First();
        var tableName = targetObject.FullName.Single().Parts.Last();
        var tempTableName = new ObjectName(databaseName, $"RG_Recovery_{_recoveryTableNameIndex}_{tableName}");
        _recoveryTableNameIndex++;

        var sourceObjectWithTempTableName =
            RenameSourceTableInObjectReferences.Run(sourceObject, tempTableName);
        var differenceWithTempTableSourceName =
            RenameSourceTableInDifferenceReferences.Run(difference, tempTableName);

        // For the copy back, the target side is re-pointed to the recovery table. Every property
        // is replaced by an Equal comparison of the source property with itself, because both
        // tables now share the source definition.
        var differenceForTargetTable = RenameTargetTableInDifferenceReferences.Run(difference, tempTableName) with
        {
            Properties = sourceObject.Properties.ToDictionary(
                kvp => kvp.Key,
                kvp => CompareWithSelf(kvp.Value))
        };

        var createTempTable = new CreateStep(sourceObjectWithTempTableName);
        var transferDataToTemp =
            new TransferDataStep(differenceWithTempTableSourceName, [createTempTable]);

        var allSubObjectTargetChanges = subObjectAlters.Append(new AlterStep(difference)).ToArray();

        var dropSourceTable = new DropStep(
            targetObject,
            [transferDataToTemp],
            new TableRebuildInfo(allSubObjectTargetChanges, reasons));

        // Depends on the drop, so the real name is free before the table is created again.
        var createSourceTable = new CreateStep(sourceObject, [dropSourceTable]);

        var transferDataToSource =
            new TransferDataStep(differenceForTargetTable, [createSourceTable]);
        var dropTempTable =
            new DropStep(sourceObjectWithTempTableName, [transferDataToSource],
                new TableRebuildInfo(allSubObjectTargetChanges, reasons, SuppressWarnings: true));

        yield return createTempTable;
        yield return transferDataToTemp;
        yield return dropSourceTable;
        yield return createSourceTable;
        yield return transferDataToSource;
        yield return dropTempTable;
    }

    /// <summary>
    /// Builds, recursively, a difference of type Equal that holds the property on both sides.
    /// Nested objects, object lists, arrays and bags are converted element by element, and any
    /// other property type throws.
    /// </summary>
    private static PropertyDifferenceBase CompareWithSelf(Property property)
    {
        return property switch
        {
            StringProperty sp => new StringPropertyDifference(DifferenceType.Equal, sp, sp),
            DatabaseObjectListProperty dolp => new DatabaseObjectListPropertyDifference(
                DifferenceType.Equal,
                dolp.Objects.Select(x => CompareWithSelf(x.AsProperty()))
                    .Cast<DatabaseObjectPropertyDifference>().ToArray()),
            DatabaseObjectProperty dop => new DatabaseObjectPropertyDifference(
                DifferenceType.Equal,
                dop.DatabaseObject.FullName, dop.DatabaseObject.FullName,
                dop.DatabaseObject.Properties.ToDictionary(
                    kvp => kvp.Key,
                    kvp => CompareWithSelf(kvp.Value))),
            PropertyArray pa => new PropertyArrayDifference(DifferenceType.Equal,
                pa.Array.Select(CompareWithSelf).ToArray()),
            PropertyBag pb => new PropertyBagDifference(DifferenceType.Equal,
                pb.Properties.ToDictionary(
                    kvp => kvp.Key,
                    kvp => CompareWithSelf(kvp.Value))),
            _ => throw UnhandledException(
                $"Unexpected property type: {property.GetType().Name}")
        };
    }

    /// <summary>
    /// Drops the current target object, then creates the source object with the drop as a
    /// dependency.
    /// </summary>
    private IEnumerable<PlanStep> Rebuild(
        DatabaseObjectPropertyDifference difference,
        IDependencies targetDependencies,
        ObjectReference reference)
    {
        var sourceObject = difference.ReconstructSourceObject();

        // IsRebuild keeps this drop as a real drop. Rebuilding depends on the old object
        // going away before the create.
        var dropStep = new DropStep(difference.ReconstructTargetObject(), IsRebuild: true);
        var createStep = new CreateStep(sourceObject, [dropStep]);

        yield return dropStep;
        yield return createStep;
    }

    /// <summary>
    /// Re-parents the SourceReference of each visited object difference onto the given name and
    /// keeps its first object type. base.Visit runs first, so nested differences are rewritten as
    /// well, and a null source reference stays null.
    /// </summary>
    private class RenameSourceTableInDifferenceReferences(ObjectName newName) : DifferenceVisitor
    {
        protected override DatabaseObjectPropertyDifference Visit(DatabaseObjectPropertyDifference input) =>
            base.Visit(input) with
            {
                SourceReference = input.SourceReference?.WithNewParent(new ObjectReference(
                    input.SourceReference.FirstObjectType(), newName))
            };

        public static DatabaseObjectPropertyDifference Run(
            DatabaseObjectPropertyDifference original,
            ObjectName newParentName) =>
            new RenameSourceTableInDifferenceReferences(newParentName).Visit(original);
    }

    /// <summary>
    /// Mirrors the source-side visitor, but rewrites TargetReference instead.
    /// </summary>
    private class RenameTargetTableInDifferenceReferences(ObjectName newName) : DifferenceVisitor
    {
        protected override DatabaseObjectPropertyDifference Visit(DatabaseObjectPropertyDifference input) =>
            base.Visit(input) with
            {
                TargetReference = input.TargetReference?.WithNewParent(new ObjectReference(
                    input.TargetReference.FirstObjectType(), newName))
            };

        public static DatabaseObjectPropertyDifference Run(
            DatabaseObjectPropertyDifference original,
            ObjectName newParentName) =>
            new RenameTargetTableInDifferenceReferences(newParentName).Visit(original);
    }

    /// <summary>
    /// Re-parents the FullName of the object and of each nested object the base visitor reaches,
    /// giving a copy that belongs to the recovery table.
    /// </summary>
    private class RenameSourceTableInObjectReferences(ObjectName newName) : DatabaseVisitor
    {
        protected override ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject VisitDatabaseObject(
            ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject input) =>
            base.VisitDatabaseObject(input) with
            {
                FullName =
                    input.FullName.WithNewParent(new ObjectReference(input.FullName.FirstObjectType(), newName))
            };

        public static ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject Run(
            ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject original,
            ObjectName newParentName) =>
            new RenameSourceTableInObjectReferences(newParentName).VisitDatabaseObject(original);
    }

    /// <summary>
    /// Only alter steps are examined. Each altered object gets a direct decision, and then its
    /// consumers are walked whatever that decision was.
    /// </summary>
    private Dictionary<ObjectReference, RebuildDecision> FindObjectsToRebuild(PlanStep[] stepsWithoutRebuilds,
        DifferenceConsumerGraph consumerGraph, RebuildDecisionContext context)
    {
        var dict = new Dictionary<ObjectReference, RebuildDecision>();
        foreach (var step in stepsWithoutRebuilds.OfType<AlterStep>())
        {
            var alreadyDecided = false;
            var diff = step.ObjectDifference;

            var rebuildDecision
                = _rebuildDecider.RequiresRebuild(
                    diff,
                    context,
                    _featureFlags
                );

            if (rebuildDecision.Type != RebuildDecisionType.CanAlter)
            {
                // Direct decisions are keyed by the source reference, and the null-forgiving
                // operator assumes it is present.
                var srcRef = step.ObjectDifference.SourceReference!;
                SetOrUpdateRebuildDecision(dict, srcRef, rebuildDecision);
                // This is set for any non-CanAlter result, unbind and rebind included, and it
                // tells the consumer walk that the consumed object is being replaced.
                alreadyDecided = true;
            }

            foreach (var (toRebuild, decision) in
                     FindObjectsToRebuildDueToDependencyChanges(consumerGraph, step.ObjectDifference,
                         alreadyDecided, context))
                SetOrUpdateRebuildDecision(dict, toRebuild, decision);
        }

        return dict;
    }

    private void SetOrUpdateRebuildDecision(
        Dictionary<ObjectReference, RebuildDecision> result,
        ObjectReference toRebuild,
        RebuildDecision decision)
    {
        // The first decision is stored as it is; later decisions for the same reference are merged
        // into it.
        if (!result.ContainsKey(toRebuild))
        {
            result[toRebuild] = decision;
        }
        else
        {
            result[toRebuild] = MergeDecisions(result[toRebuild], decision);
        }
    }

    private static RebuildDecision MergeDecisions(RebuildDecision left, RebuildDecision right)
    {
        // The type with the larger underlying enum value wins, so the order in which
        // RebuildDecisionType declares its members sets the priority. The left bind target is kept
        // when present.
        var type = left.Type > right.Type ? left.Type : right.Type;
        var reason = MergeReasons(left.Because, right.Because);
        return new RebuildDecision(type, reason, left.BindTarget ?? right.BindTarget);
    }

    /// <summary>
    /// Avoids repeating text when one reason contains the other. For example, "type changed" and
    /// "type changed" gives "type changed", while "a" and "b" gives "a, and b". Null reasons are
    /// ignored, and two nulls give null.
    /// </summary>
    private static string? MergeReasons(string? left, string? right) => (left, right) switch
    {
        (not null, not null) when left.Contains(right) => left,
        (not null, not null) when right.Contains(left) => right,
        (not null, not null) => left + ", and " + right,
        (not null, _) => left,
        (_, not null) => right,
        (_, _) => null
    };

    /// <summary>
    /// Yields each consumer that needs more than an alter. Unless the consumer only needs unbind
    /// and rebind, it is treated as rebuilt and the walk continues from it, so consumers of
    /// consumers are reached too.
    /// </summary>
    private IEnumerable<(ObjectReference, RebuildDecision)> FindObjectsToRebuildDueToDependencyChanges(
        DifferenceConsumerGraph consumerGraph,
        DatabaseObjectPropertyDifference diff,
        bool consumedObjectIsBeingRebuilt,
        RebuildDecisionContext context)
    {
        // When there is no source reference, the target reference is used as the starting point
        // for the graph lookup.
        var traversedObject = diff.SourceReference ?? diff.TargetReference;
        foreach (var (dependency, reference, consumerDiff) in consumerGraph
                     .ConsumingDifferences(diff, traversedObject)
                     .Where(x => x.Difference.DifferenceType is DifferenceType.Different or DifferenceType.Equal))
        {
            var rebuildDecision = _rebuildDecider
                .RequiresRebuild(
                    consumerDiff,
                    dependency,
                    diff,
                    context,
                    consumedObjectIsBeingRebuilt);

            if (rebuildDecision.Type != RebuildDecisionType.CanAlter)
            {
                yield return (reference, rebuildDecision);
                // An unbind and rebind leaves the consumer in place, so its own consumers are not
                // affected and the walk stops there.
                if (rebuildDecision.Type != RebuildDecisionType.CanUnbindRebind)
                {
                    foreach (var item in
                             FindObjectsToRebuildDueToDependencyChanges(consumerGraph, consumerDiff, true, context))
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}

/*
 * Builds a map from each object reference to the plan steps that touch it, so later graph building
 * can find the steps related to an object. GenerateLookupFromObjectReferenceToPlanSteps walks each
 * step and asks GetObjectsReferredToByPlanStep which objects it touches. Nested objects count, and
 * a rename also counts both names plus the differences recorded under them. The step is then
 * appended to each object's list in an ObjectToPlanStepsLookup, which creates an empty list the
 * first time a key is read, so callers never see a missing key.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.PlanGeneration;

static class ObjectReferenceToPlanStepsMapping
{
    public static ObjectToPlanStepsLookup GenerateLookupFromObjectReferenceToPlanSteps
        (IEnumerable<PlanStep> unorderedPlanSteps,
        IReadOnlyDictionary<ObjectReference, DatabaseObjectPropertyDifference> differenceLookup)
    {
        var result = new ObjectToPlanStepsLookup();
        foreach (var planStep in unorderedPlanSteps)
        {
            // A TransferDataStep yields no references, so it appears under no key; an unsupported
            // step type throws here.
            foreach (var objectReference in GetObjectsReferredToByPlanStep(planStep, differenceLookup))
            {
                result[objectReference].Add(planStep);
            }
        }
        return result;
    }

    /// <summary>
    /// Reduces a step to one representative object: alters use the source reference or else the
    /// target, and renames use the new name; unbind, rebind and data-transfer steps fall into the
    /// throwing branch.
    /// </summary>
    internal static ObjectReference GetSingleObjectReferredToByPlanStep(this PlanStep planStep)
    {
        return planStep switch
        {
            AlterStep(var difference) => EitherReference(difference),
            CreateStep{ ToCreate: var create } => create.FullName,
            DropStep{ ToDrop: var drop } => drop.FullName,
            RenameStep{ NewName: var newName } => newName,
            _ => throw RgcAssertions.UnhandledException(
                SensitiveString.KnownSafe($"Unsupported step type: {planStep}"))
        };
    }

    static ObjectReference EitherReference(DatabaseObjectPropertyDifference difference)
    {
        // The source wins when both exist; the target is used only when the source reference is
        // null.
        return difference.SourceReference ?? difference.TargetReference;
    }

    static IEnumerable<ObjectReference> GetObjectsReferredToByPlanStep
        (PlanStep planStep, IReadOnlyDictionary<ObjectReference, DatabaseObjectPropertyDifference> differenceLookup)
    {
        return planStep switch
        {
            AlterStep{ ObjectDifference: var difference } => GetSourceOrTargetNestedReferences.Run(difference),
            CreateStep{ ToCreate: var create } => GetAllNestedReferences.Run(create),
            DropStep{ ToDrop: var drop } => GetAllNestedReferences.Run(drop),
            UnbindStep{ ToUnbind: var unbind } => GetAllNestedReferences.Run(unbind),
            RebindStep{ ToRebind: var rebind } => GetAllNestedReferences.Run(rebind),
            TransferDataStep => Array.Empty<ObjectReference>(),
            RenameStep{ NewName: var newName, OldName: var oldName} => GetNestedReferencesFromRename(newName, oldName, differenceLookup),
            _ => throw RgcAssertions.UnhandledException(
                SensitiveString.KnownSafe($"Unsupported step type: {planStep}")),
        };
    }

    /// <summary>
    /// Example: renaming A to B, where the difference lookup has an entry under B, yields {A, B}
    /// plus that difference's nested references; the set drops any duplicates.
    /// </summary>
    static IEnumerable<ObjectReference> GetNestedReferencesFromRename(ObjectReference newName, ObjectReference oldName, IReadOnlyDictionary<ObjectReference, DatabaseObjectPropertyDifference> differenceLookup)
    {
        var nestedReferences = new HashSet<ObjectReference>{
            oldName,
            newName
        };

        var newNameDifference = differenceLookup.GetValueOrDefault(newName);
        if (newNameDifference != null)
            nestedReferences.UnionWith(GetSourceOrTargetNestedReferences.Run(newNameDifference));

        var oldNameDifference = differenceLookup.GetValueOrDefault(oldName);
        // The second difference is skipped when it equals the first, so the same nested references
        // are not walked twice.
        if (oldNameDifference != null && oldNameDifference != newNameDifference)
            nestedReferences.UnionWith(GetSourceOrTargetNestedReferences.Run(oldNameDifference));

        return nestedReferences;
    }
}

class ObjectToPlanStepsLookup
{
    private readonly Dictionary<ObjectReference, List<PlanStep>> _underlying =
        new Dictionary<ObjectReference, List<PlanStep>>();

    /// <summary>
    /// Reading an absent key adds an empty list for it, so callers can Add without checking first;
    /// reading the key of an object no step touches also leaves an empty entry behind.
    /// </summary>
    public List<PlanStep> this[ObjectReference key]
    {
        get
        {
            if (_underlying.TryGetValue(key, out var planSteps))
            {
                return planSteps;
            }

            var value = new List<PlanStep>();
            _underlying.Add(key, value);
            return value;
        }
    }
}

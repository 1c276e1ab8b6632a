using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.PlanGeneration;

internal static class GraphPopulationExtensions
{
    /// <summary>
    /// Populates edges from previous plan steps into a new create object step
    /// </summary>
    public static void PopulateCreateObjectEdges(this PlanStepGraph graph, ObjectToPlanStepsLookup lookup,
        IEnumerable<Dependency> dependencies, CreateStep createStep)
    {
        // Only requires-to-be-created-beforehand dependencies order steps; other dependency types add
        // no edges.
        var mutationObjectDependencies = dependencies.Where(dep => dep.DependencyType == DependencyType.RequiresToBeCreatedBeforehand)
            .Select(dep => dep.Consumes);
        // Every step already recorded for a consumed object must run before the create, so the
        // create sees its dependencies in their final state.
        foreach (var prevStep in mutationObjectDependencies.SelectMany(r => lookup[r]))
        {
            graph.TryAddEdge(prevStep, createStep);
        }
    }

    /// <summary>
    /// Populates edges from, and into, a new step that is an alter step.
    /// </summary>
    public static void PopulateAlterObjectEdges(this PlanStepGraph graph, ObjectToPlanStepsLookup lookup,
        IEnumerable<Dependency> sourceDependencies, IEnumerable<Dependency> targetDependencies, AlterStep alterStep)
    {
        // Source and target dependencies are both used because an alter has to line up with the
        // object as it is before and after.
        var mutationObjectDependencies = sourceDependencies
            .Union(targetDependencies)
            .Where(dep => dep.DependencyType == DependencyType.RequiresToBeCreatedBeforehand)
            .Select(dep => dep.Consumes);

        foreach (var prevStep in mutationObjectDependencies.SelectMany(r => lookup[r]))
        {
            switch (prevStep)
            {
                // we need drops for other objects to happen before the alter so that e.g. dropping xml indexes can succeed
                case DropStep { IsRebuild: false }:
                    // Here the edge runs the other way round: the alter comes first and the drop
                    // after it.
                    graph.TryAddEdge(alterStep, prevStep);
                    break;
                default:
                    graph.TryAddEdge(prevStep, alterStep);
                    break;
            }
        }
    }

    /// <summary>
    /// Populates edges from a drop step to previous drops and renames that come before it
    /// </summary>
    /// <param name="graph"></param>
    /// <param name="lookup"></param>
    /// <param name="targetDependencies"></param>
    /// <param name="dropStep"></param>
    public static void PopulateDropObjectEdges(this PlanStepGraph graph, ObjectToPlanStepsLookup lookup,
        IEnumerable<Dependency> targetDependencies, DropStep dropStep)
    {
        // Drops depend only on target dependencies, since the object being dropped exists only in
        // the target.
        var mutationObjectDependencies = targetDependencies
            .Where(dep => dep.DependencyType == DependencyType.RequiresToBeCreatedBeforehand)
            .Select(dep => dep.Consumes);

        foreach (var step in mutationObjectDependencies.SelectMany(r => lookup[r])
                     .Where(step => step is DropStep or RenameStep))
        {
            // The edge runs out of this drop into the earlier drops and renames of the objects it
            // consumes; creates and alters of those objects are not linked.
            graph.TryAddEdge(dropStep, step);
        }
    }

    /// <summary>
    /// Populates edges from an unbind step to the steps of the object it is unbound from, and from renames of the unbound object into the unbind step.
    /// </summary>
    /// <param name="graph"></param>
    /// <param name="lookup"></param>
    /// <param name="unbindStep"></param>
    public static void PopulateUnbindObjectEdges(this PlanStepGraph graph, ObjectToPlanStepsLookup lookup,
        UnbindStep unbindStep)
    {
        foreach (var prevStep in lookup[unbindStep.ToUnbindFrom])
        {
            // The unbind comes before every step on the object it is unbound from, so that object
            // is free to change.
            graph.TryAddEdge(unbindStep, prevStep);
        }

        // Steps are found by the unbound object's full name, so a rename of that object has to
        // come before the unbind.
        foreach (var prevStep in lookup[unbindStep.ToUnbind.FullName].Where(x => x is RenameStep))
        {
            graph.TryAddEdge(prevStep, unbindStep);
        }
    }

    /// <summary>
    /// Populates edges into a rebind step from the steps of the object it is rebound to, and from the non-rebind steps of the rebound object.
    /// </summary>
    public static void PopulateRebindObjectEdges(this PlanStepGraph graph, ObjectToPlanStepsLookup lookup,
        RebindStep rebindStep)
    {
        // The rebind comes after every step on the object it is rebound to, so it binds to the
        // object's final form.
        foreach (var prevStep in lookup[rebindStep.ToRebindTo])
        {
            graph.TryAddEdge(prevStep, rebindStep);
        }

        // Other rebind steps are skipped, so two rebinds of one object do not get edges between
        // them.
        foreach (var prevStep in lookup[rebindStep.ToRebind.FullName].Where(x => x is not RebindStep))
        {
            graph.TryAddEdge(prevStep, rebindStep);
        }
    }
}

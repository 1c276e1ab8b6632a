/*
 * Predicates over a set of plan steps that check which kinds of step it holds and the object types
 * those steps act on.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.PlanGeneration;

public static class PlanStepExtensions
{
    public static bool AreCreateStepsWithTypes(this IEnumerable<PlanStep> steps, params ObjectType[] types)
    {
        // True only when every step is a create and the types match as a multiset, with order
        // ignored and duplicates counted: creates of a table and a view match (View, Table) but
        // not (Table). An empty list matches an empty set of types.
        return steps.All(x => x is CreateStep)
               && steps.Cast<CreateStep>().Select(x => x.ToCreate.ObjectType).OrderBy(x => x).ToArray()
                   .SequenceEqual(types.OrderBy(x => x));
    }

    public static bool AreDropStepsWithTypes(this IEnumerable<PlanStep> steps, params ObjectType[] types)
    {
        return steps.All(x => x is DropStep)
               && steps.Cast<DropStep>().Select(x => x.ToDrop.ObjectType).OrderBy(x => x).ToArray()
                   .SequenceEqual(types.OrderBy(x => x));
    }

    public static bool IsCreateAlterDependencyWithTypes(this IEnumerable<PlanStep> steps, ObjectType typeToCreate,
        ObjectType typeToAlter)
    {
        // SingleOrDefault throws when there is more than one step of either kind; steps of other
        // kinds are ignored.
        var createStep = steps.SingleOrDefault(x => x is CreateStep) as CreateStep;
        var alterStep = steps.SingleOrDefault(x => x is AlterStep) as AlterStep;

        return createStep?.ToCreate.ObjectType == typeToCreate &&
               alterStep?.ObjectDifference.ObjectType == typeToAlter;
    }
}

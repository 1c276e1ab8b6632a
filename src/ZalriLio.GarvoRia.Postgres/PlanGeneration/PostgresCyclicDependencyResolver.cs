/*
 * Breaks two-step dependency cycles in a plan step graph between a sequence and the table or
 * column that owns it. Resolve(PlanStepGraph) asks the graph for each two-vertex cycle and passes
 * it to the private overload. That overload picks a create or drop rewrite from the step kind and
 * the object types, and fails an assertion for any other pair. Both rewrites move ownership into a
 * separate alter step on the ownedBy property, so the sequence step, the owner step and the alter
 * step form a straight chain. The sequence's other neighbours are then reconnected to the ends of
 * that chain.
 */
using System.Collections.Immutable;
using QuikGraph;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;

namespace ZalriLio.GarvoRia.Postgres.PlanGeneration;

public class PostgresCyclicDependencyResolver : ICyclicDependencyResolver
{
    public void Resolve(PlanStepGraph cycleComponent)
    {
        // Each item is treated as the steps of one cycle, and each is resolved by editing
        // cycleComponent in place.
        var cyclicDependencies = cycleComponent.FindTwoVertexCyclicDependencies();
        foreach (var cyclicDependency in cyclicDependencies)
        {
            Resolve(cycleComponent, cyclicDependency);
        }
        
    }

    void Resolve(PlanStepGraph cycleComponent, IEnumerable<PlanStep> cyclicDependencyVertices)
    {
        // Copied to a list so the type checks below and the chosen rewrite enumerate the same
        // steps.
        var steps = cyclicDependencyVertices.ToList();
        // Two vertex cyclic dependency
        // The only unresolved two vertex cyclic dependency between postgres objects is a sequence on a table/column,
        // because they are in separate guards
        
        if (steps.AreCreateStepsWithTypes(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTSequence))
        {
            // For creates, e.g. table T and a sequence S owned by it, the result is: create S
            // without ownedBy, then create T, then alter S to set ownedBy.
            ResolveCreateSequenceColumnCycle(cycleComponent, steps);
            return;
        }

        if (steps.AreCreateStepsWithTypes(PostgresObjectTypes.OTColumn, PostgresObjectTypes.OTSequence))
        {
            ResolveCreateSequenceColumnCycle(cycleComponent, steps);
            return;
        }

        if (steps.AreDropStepsWithTypes(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTSequence))
        {
            // For drops of T and S the chain runs the other way: alter S to release ownedBy, then
            // drop T, then drop S.
            ResolveDropSequenceColumnCycle(cycleComponent, steps);
            return;
        }

        if (steps.AreDropStepsWithTypes(PostgresObjectTypes.OTColumn, PostgresObjectTypes.OTSequence))
        {
            ResolveDropSequenceColumnCycle(cycleComponent, steps);
            return;
        }

        // Any pair not matching one of the four cases above ends here with a failed assertion.
        RgcAssertions.Fail(SensitiveString.KnownSafe("Unable to resolve cyclic dependencies"));
    }

    static void ResolveCreateSequenceColumnCycle(PlanStepGraph graph, IEnumerable<PlanStep> steps)
    {
        // Keyed by object type, so the two steps must have different types; ToDictionary throws on
        // a duplicate key.
        var stepsByType = steps.Cast<CreateStep>().ToDictionary(
            x => x.ToCreate.ObjectType,
            y => y);
        
        var sequenceStep = stepsByType[PostgresObjectTypes.OTSequence];
        // The owner is the table step when present, otherwise the column step; the checks in
        // Resolve ensure one of the two exists.
        if (!stepsByType.TryGetValue(PostgresObjectTypes.OTTable, out var tableOrParentColumnStep))
        {
            stepsByType.TryGetValue(PostgresObjectTypes.OTColumn, out tableOrParentColumnStep);
        }
        // Neighbours of the sequence other than the owner; the edges to and from the owner are the
        // cycle itself and are not carried over.
        var sequenceIncomingEdgeSteps = graph.StepsToDoBefore(sequenceStep).Except([tableOrParentColumnStep]);
        var sequenceOutgoingEdgeSteps = graph.StepsToDoAfter(sequenceStep).Except([tableOrParentColumnStep]);
        
        // The original create step is discarded; a create and an alter step replace it below.
        graph.RemoveVertex(sequenceStep);

        // Copies every property except ownedBy, so the new create no longer depends on the owner.
        var createSequenceProperties = sequenceStep.ToCreate.Properties.Where(x => x.Key != new PropertyName("ownedBy"))
            .ToDictionary(x => x.Key, x => x.Value);
        var createSequence = sequenceStep.ToCreate with
        {
            Properties = new PropertyDictionary(createSequenceProperties)
        };
        // An OnlyInSource difference on ownedBy scripts the ownership that was taken out of the
        // create.
        var alterSequenceDifference =
            new DatabaseObjectPropertyDifference(DifferenceType.Different, sequenceStep.ToCreate.FullName,
                sequenceStep.ToCreate.FullName,
                new Dictionary<PropertyName, PropertyDifferenceBase>()
                {
                    ["ownedBy"] = new StringPropertyDifference(DifferenceType.OnlyInSource,
                        (StringProperty)sequenceStep.ToCreate["ownedBy"], null)
                });

        var createSequenceStep = new CreateStep(createSequence);
        var alterSequenceStep = new AlterStep(alterSequenceDifference);
        graph.AddVertex(createSequenceStep);
        graph.AddVertex(alterSequenceStep);
        
        // Edge source runs before target, the same direction used for the neighbour edges below,
        // giving create sequence, then owner, then alter.
        graph.AlwaysAddEdge(createSequenceStep, tableOrParentColumnStep);
        graph.AlwaysAddEdge(tableOrParentColumnStep, alterSequenceStep);
        
        // Former predecessors now precede the new create, and former successors follow the alter,
        // after ownership is set.
        graph.AlwaysAddEdgeRange(sequenceIncomingEdgeSteps.Select(x => new Edge<PlanStep>(x, createSequenceStep)));
        graph.AlwaysAddEdgeRange(sequenceOutgoingEdgeSteps.Select(x => new Edge<PlanStep>(alterSequenceStep, x)));
    }

    static void ResolveDropSequenceColumnCycle(PlanStepGraph graph, IEnumerable<PlanStep> steps)
    {
        // Same keying rule as the create case: two drop steps of one type would make ToDictionary
        // throw.
        var stepsByType = steps.Cast<DropStep>().ToDictionary(
            x => x.ToDrop.ObjectType,
            y => y);

        var sequenceStep = stepsByType[PostgresObjectTypes.OTSequence];
        if (!stepsByType.TryGetValue(PostgresObjectTypes.OTTable, out var tableOrParentColumnStep))
        {
            stepsByType.TryGetValue(PostgresObjectTypes.OTColumn, out tableOrParentColumnStep);
        }
        var sequenceIncomingEdgeSteps =
            graph.StepsToDoBefore(sequenceStep).Except([tableOrParentColumnStep]);
        var sequenceOutgoingEdgeSteps = graph.StepsToDoAfter(sequenceStep).Except([tableOrParentColumnStep]);

        // The drop step is taken out here and put back unchanged below, so it is connected only
        // through the edges added afterwards.
        graph.RemoveVertex(sequenceStep);
        // Mirror of the create case: OnlyInTarget carries the existing ownedBy value, so the alter
        // releases ownership before the owner is dropped.
        var alterSequenceDifference =
            new DatabaseObjectPropertyDifference(DifferenceType.Different, sequenceStep.ToDrop.FullName,
                sequenceStep.ToDrop.FullName,
                new Dictionary<PropertyName, PropertyDifferenceBase>()
                {
                    ["ownedBy"] = new StringPropertyDifference(DifferenceType.OnlyInTarget, null, (StringProperty)sequenceStep.ToDrop["ownedBy"])
                });

        var alterSequenceStep = new AlterStep(alterSequenceDifference);
        graph.AddVertex(sequenceStep);
        graph.AddVertex(alterSequenceStep);

        // Chain: release ownership, then drop the owner, then drop the sequence.
        graph.AlwaysAddEdge(alterSequenceStep, tableOrParentColumnStep);
        graph.AlwaysAddEdge(tableOrParentColumnStep, sequenceStep);

        // Former predecessors stay tied to the sequence drop itself, not to the alter that now
        // starts the chain.
        graph.AlwaysAddEdgeRange(sequenceIncomingEdgeSteps.Select(x => new Edge<PlanStep>(x, sequenceStep)));
        // Steps that followed the sequence now follow the sequence drop, the last step of the
        // new chain.
        graph.AlwaysAddEdgeRange(sequenceOutgoingEdgeSteps.Select(x => new Edge<PlanStep>(sequenceStep, x)));
    }
}

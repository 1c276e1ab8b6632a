/*
 * Orders the steps produced by an inner generator by turning them into a dependency graph.
 * PopulateGraph adds a vertex per step, then adds edges from explicit DependentOn links and from
 * the source and target dependency data of each create, drop, alter, unbind and rebind step. The
 * graph is split into groups, with cycles kept together in one group. Single-step groups are
 * emitted as they are, while larger groups go to the cyclic dependency resolver and are then
 * ordered. Progress is reported as fixed percentages after the inner generator's 0–40 share.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.PlanGeneration;

sealed class OrderedPlanGenerator : IPlanGenerator
{
    private readonly IPlanGenerator _next;
    private readonly IRgcLogger _log;
    private readonly ICyclicDependencyResolver _cyclicDependencyResolver;

    public OrderedPlanGenerator(IPlanGenerator next, IRgcLogger log,
        ICyclicDependencyResolver cyclicDependencyResolver)
    {
        _next = next;
        _log = log;
        _cyclicDependencyResolver = cyclicDependencyResolver;
    }

    public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options,
        IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
    {
        // ToArray materializes the inner plan once, because it is enumerated several times below,
        // both for the lookup and for the graph.
        var initialPlan = _next.Plan(differences, options, sourceDependencies, targetDependencies, progress.Partition(0, 40)).ToArray();

        progress.Report(new(45, "Building dependency graph"));
        var graph = PopulateGraph(ObjectReferenceToPlanStepsMapping.GenerateLookupFromObjectReferenceToPlanSteps(initialPlan, BuildDifferencesLookup.Run(differences.Objects)), sourceDependencies, targetDependencies, initialPlan);

        progress.Report(new(60, "Finding cyclic dependencies"));
        var subGraphs = graph.GetOrderedStepsWithCyclesGroupedTogether();

        progress.Report(new(70, "Resolving cyclic dependencies"));
        var result = new List<PlanStep>();
        foreach (var cyclicGraph in subGraphs)
        {
            // A group of one step has no cycle to break and is added directly.
            if (cyclicGraph.VertexCount == 1)
            {
                result.Add(cyclicGraph.Vertices.Single());
            }
            else
            {
                try
                {
                    var cyclicPlanStepGraph = new PlanStepGraph(cyclicGraph);
                    // The resolver works on a separate graph built from this group; the ordering
                    // afterwards assumes it removed every cycle.
                    _cyclicDependencyResolver.Resolve(cyclicPlanStepGraph);
                    result.AddRange(cyclicPlanStepGraph.GetOrderedStepsAssumingNoCycles());
                }
                catch (QuikGraph.NonAcyclicGraphException)
                {
                    _log.DumpGraphEdges(cyclicGraph);
                    var cyclicStepsDescriptions = string.Join(", ", cyclicGraph.Vertices.Select(s=> $"[{s.StepDescription()}]"));
                    throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unable to resolve cyclic dependencies between plan steps {cyclicStepsDescriptions}."));
                }

            }
        }

        progress.Report(new(76, "Sorting plan steps"));
        return result;
    }

    private static PlanStepGraph PopulateGraph(ObjectToPlanStepsLookup referenceToPlanSteps,
        IDependencies sourceDependencies, IDependencies targetDependencies, PlanStep[] initialPlan)
    {
        var result = new PlanStepGraph();
        // All vertices are added first so that edges in the second loop can connect any two steps,
        // whatever their order in the plan.
        foreach (var planStep in initialPlan)
        {
            result.AddVertex(planStep);
        }

        foreach (var planStep in initialPlan)
        {
            foreach (var planStepDependentOn in planStep.DependentOn ?? Array.Empty<PlanStep>())
            {
                // The edge runs from the step depended on to the dependent step.
                result.AlwaysAddEdge(planStepDependentOn, planStep);
            }

            switch (planStep)
            {
                case AlterStep alterStep:
                    // Alters look up dependencies by the source reference in the source data and
                    // by the target reference in the target data.
                    result.PopulateAlterObjectEdges(referenceToPlanSteps, sourceDependencies[alterStep.ObjectDifference.SourceReference],
                        targetDependencies[alterStep.ObjectDifference.TargetReference], alterStep);
                    break;
                case CreateStep createStep:
                    result.PopulateCreateObjectEdges(referenceToPlanSteps,
                        GetAllNestedReferences.Run(createStep.ToCreate).SelectMany(x => sourceDependencies[x]),
                        createStep);
                    break;
                case DropStep dropStep:
                    result.PopulateDropObjectEdges(referenceToPlanSteps,
                        GetAllNestedReferences.Run(dropStep.ToDrop).SelectMany(x => targetDependencies[x]),
                        dropStep);
                    break;
                case UnbindStep unbindStep:
                    result.PopulateUnbindObjectEdges(referenceToPlanSteps, unbindStep);
                    break;
                case RebindStep rebindStep:
                    result.PopulateRebindObjectEdges(referenceToPlanSteps, rebindStep);
                    break;
                // Data-transfer and rename steps get edges only from their DependentOn list.
                case TransferDataStep:
                case RenameStep:
                    break;
                default:
                    throw RgcAssertions.UnhandledException(SensitiveString.From($"Unsupported plan step type \"{planStep}\""));
            }
        }

        return result;
    }
}

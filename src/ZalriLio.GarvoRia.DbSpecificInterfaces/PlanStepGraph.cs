using QuikGraph;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.Condensation;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class PlanStepGraph
{
    /// <summary>
    /// Mirrors edge pairs so TryAddEdge can reject duplicates by hash lookup.
    /// </summary>
    private readonly HashSet<(PlanStep, PlanStep)> _addedEdges;

    private readonly BidirectionalGraph<PlanStep, Edge<PlanStep>> _underlying;

    public PlanStepGraph(BidirectionalGraph<PlanStep, Edge<PlanStep>> underlying)
    {
        _underlying = underlying;
        // Seeded from existing edges so duplicate checks cover a passed-in graph.
        _addedEdges = underlying.Edges.Select(e => (e.Source, e.Target)).ToHashSet();
    }

    public PlanStepGraph()
    {
        _underlying = new BidirectionalGraph<PlanStep, Edge<PlanStep>>();
        _addedEdges = new HashSet<(PlanStep, PlanStep)>();
    }

    public void AddVertex(PlanStep planStep)
    {
        _underlying.AddVertex(planStep);
    }

    public void RemoveVertex(PlanStep step)
    {
        // Keys go first; after removal the vertex's edges can no longer be listed.
        foreach (var edge in _underlying.InEdges(step).Concat(_underlying.OutEdges(step)))
        {
            _addedEdges.Remove((edge.Source, edge.Target));
        }

        _underlying.RemoveVertex(step);
    }

    public void RemoveEdge(PlanStep sourceStep, PlanStep targetStep)
    {
        _addedEdges.Remove((sourceStep, targetStep));
        // First throws if no such edge exists.
        _underlying.RemoveEdge(_underlying.Edges.First(e => e.Source == sourceStep && e.Target == targetStep));
    }

    /// <summary>
    ///     Adds an edge between two PlanSteps, always.
    /// </summary>
    /// <param name="prerequisiteStep"></param>
    /// <param name="planStep"></param>
    public void AlwaysAddEdge(PlanStep prerequisiteStep, PlanStep planStep)
    {
        // No duplicate or self-edge check; the pair set holds each pair once.
        _underlying.AddEdge(new Edge<PlanStep>(prerequisiteStep, planStep));
        _addedEdges.Add((prerequisiteStep, planStep));
    }

    public void AlwaysAddEdgeRange(IEnumerable<Edge<PlanStep>> edgesToAdd)
    {
        var edges = edgesToAdd.ToArray();
        _underlying.AddEdgeRange(edges);
        foreach (var edge in edges)
        {
            _addedEdges.Add((edge.Source, edge.Target));
        }
    }

    /// <summary>
    ///     Adds an edge between two PlanSteps, if they are not there already.
    /// </summary>
    /// <param name="prerequisiteStep">The PlanStep that the second step depends on, and thus will appear first in the final list</param>
    /// <param name="planStep">The PlanStep that depends on the first step, and thus will appear second in the final list</param>
    /// <returns>True if the edge is added, false otherwise</returns>
    public bool TryAddEdge(PlanStep prerequisiteStep, PlanStep planStep)
    {
        if (_addedEdges.Contains((prerequisiteStep, planStep)))
        {
            return false;
        }

        // Self-edges are refused; topological sorting would reject them as cycles.
        if (prerequisiteStep == planStep)
        {
            return false;
        }

        AlwaysAddEdge(prerequisiteStep, planStep);
        return true;
    }

    public PlanStep[] StepsToDoBefore(PlanStep step)
    {
        return _underlying.InEdges(step)
                          .Select(x => x.Source)
                          .ToArray();
    }

    public PlanStep[] StepsToDoAfter(PlanStep step)
    {
        return _underlying.OutEdges(step)
                          .Select(x => x.Target)
                          .ToArray();
    }

    public PlanStep[] AllSteps()
    {
        return _underlying.Vertices.ToArray();
    }

    public IEnumerable<PlanStep> GetOrderedStepsAssumingNoCycles()
    {
        // Throws NonAcyclicGraphException if a cycle remains.
        return _underlying.TopologicalSort();
    }

    public IEnumerable<Edge<PlanStep>> GetUnderlyingEdges()
    {
        // Array copy, so callers may edit the graph while iterating.
        return _underlying.Edges.ToArray();
    }

    /// <summary>
    ///     Finds pairs of steps where each step has an edge to the other.
    /// </summary>
    /// <returns>An enumerable of Planstep pairs [useSource, useTarget] if PlanStep 'useTarget' (the 'target' object of a connection) use 'useSource' (the 'source' object of a connection)</returns>
    public IEnumerable<PlanStep[]> FindTwoVertexCyclicDependencies()
    {
        var steps = new HashSet<(PlanStep, PlanStep)>();

        foreach (var edge in _underlying.Edges)
        {
            // Kept only when the reverse edge exists and the pair isn't already stored reversed:
            // A->B then B->A yields just [A, B].
            if (_addedEdges.Contains((edge.Target, edge.Source)) && !steps.Contains((edge.Target, edge.Source)))
            {
                steps.Add((edge.Source, edge.Target));
            }
        }

        return steps.Select(x => new[]
        {
            x.Item1, x.Item2
        });
    }

    /// <returns>multi edges are not supported by QuikGraph and have been already been removed. If there are multi edges will throw an exception</returns>
    public IEnumerable<BidirectionalGraph<PlanStep, Edge<PlanStep>>> GetOrderedStepsWithCyclesGroupedTogether()
    {
        // Each strongly connected component becomes one vertex holding its subgraph, making the
        // result acyclic: A->B, B->A, B->C yields {A,B} then {C}.
        var condensedGraph = _underlying.CondensateStronglyConnected<PlanStep, Edge<PlanStep>, BidirectionalGraph<PlanStep, Edge<PlanStep>>>();
        return condensedGraph.TopologicalSort();
    }
}

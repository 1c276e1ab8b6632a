/*
 * Contract for breaking dependency cycles in a graph of plan steps, given the vertices found in
 * cycles. It returns nothing, so any resolution must happen through the passed graph.
 */
#nullable enable
using System.Collections.Generic;
using QuikGraph;
using ZalriLio.GarvoRia.Api.Plan;

namespace ZalriLio.GarvoRia.EngineApi;

public interface ICyclicDependencyResolver
{
    void Resolve(BidirectionalGraph<PlanStep, Edge<PlanStep>> graph,
                 IEnumerable<PlanStep> cyclicDependencyVertices);
}

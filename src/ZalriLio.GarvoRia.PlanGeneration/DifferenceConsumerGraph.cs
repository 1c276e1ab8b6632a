/*
 * Wraps a QuikGraph bidirectional graph whose vertices are object differences and whose edges
 * carry a dependency, and answers which differences consume a given one by following its incoming
 * edges.
 */
using QuikGraph;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.PlanGeneration;

class DifferenceConsumerGraph(BidirectionalGraph<DifferenceConsumerGraph.Vertex, DifferenceConsumerGraph.Edge> graph)
{
    internal sealed record Vertex(DatabaseObjectPropertyDifference ObjectDifference, ObjectReference Reference)
    {
        /// <summary>
        /// Equality and hashing use only Reference, so any vertex with the same reference matches,
        /// whatever difference it holds.
        /// </summary>
        public bool Equals(Vertex other) => Reference.Equals(other?.Reference);

        public override int GetHashCode() => Reference.GetHashCode();
    }

    internal sealed record Edge(Vertex Source, Vertex Target, Dependency Dependency) : IEdge<Vertex>;

    public IEnumerable<(Dependency Dependency, ObjectReference Source, DatabaseObjectPropertyDifference Difference)> ConsumingDifferences(DatabaseObjectPropertyDifference diff, ObjectReference reference)
    {
        // A new probe vertex is enough to find the stored one, because vertices match on reference
        // alone; each incoming edge's source is returned as a consumer.
        return graph.InEdges(new Vertex(diff, reference)).Select(edge => (edge.Dependency, edge.Source.Reference, edge.Source.ObjectDifference));
    }
}

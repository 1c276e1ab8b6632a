using QuikGraph;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration;

/// <summary>
/// Extension methods for logging.
/// </summary>
internal static class LoggerExtensions
{
    /// <summary>
    /// This is a debug method that we can
    /// call inside a catch for the non-acyclic
    /// graph exception, getting us all the
    /// information that we know about our
    /// graph
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="graph"></param>
    public static void DumpGraphEdges<TV, TE>(this IRgcLogger logger, IEdgeSet<TV, TE> graph) where TE : IEdge<TV>
    {
        // Edges go out one per line in QuikGraph's order, and each line uses the edge's own
        // ToString.
        logger.LogSupportInfoForRg(string.Join("\n", graph.Edges.Select(x => x.ToString())));
    }
}

using QuikGraph;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration;

/// <summary>
///     Builds a <see cref="DifferenceConsumerGraph" /> from a set of differences.
/// </summary>
internal static class DifferenceConsumerGraphBuilder
{
    /// <summary>
    /// Extracts all differences that have a source object reference, and maps them to their corresponding vertex in the graph.
    /// </summary>
    private class ExtractObjectDiffsWithSourceReferences : DifferenceVisitorInPlace
    {
    protected override void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        if (obj.SourceReference is not null) Result.Add(new DifferenceConsumerGraph.Vertex(obj, obj.SourceReference));
        base.VisitDatabaseObjectPropertyDifference(obj);
    }

    private readonly List<DifferenceConsumerGraph.Vertex> Result = new();

    /// <summary>
    /// Extracts all differences that have a source object reference, and returns them as a list of vertices.
    /// </summary>
    /// <param name="differences"></param>
    /// <returns></returns>
    public static List<DifferenceConsumerGraph.Vertex> Run(DatabaseObjectListPropertyDifference differences)
    {
        var visitor = new ExtractObjectDiffsWithSourceReferences();
        visitor.VisitDatabaseObjectListPropertyDifference(differences);
        return visitor.Result;
    }
    }

    /// <summary>
    /// Retrieves all differences that the given source object's dependencies consume. Throws an exception if there is no matching difference and the deployment options are set to throw an error on warnings.
    /// </summary>
    /// <param name="consumer">Object who's dependencies wish to be checked.</param>
    /// <param name="logger"></param>
    /// <param name="sourceRefToDiffLookup">Dictionary that maps source references to their corresponding vertices in the graph.</param>
    /// <param name="sourceDependencies">Dependencies to check</param>
    /// <param name="options">Options for deployment, which determines whether we throw errors on warnings.</param>
    /// <returns>Tuples containing the target object that's a dependency, and the interdependency.</returns>
    static IEnumerable<(DifferenceConsumerGraph.Vertex difference, Dependency dependency)> GetConsumedDifferences(
        ObjectReference consumer,
        IRgcLogger logger,
        Dictionary<ObjectReference, DifferenceConsumerGraph.Vertex> sourceRefToDiffLookup,
        IEnumerable<Dependency> sourceDependencies,
        DeploymentOptions options)
    {
        foreach (var dependency in sourceDependencies)
        {
            var currentReference = dependency.Consumes;
            // Walks from the consumed object up through its parents, so a dependency on a column
            // also links to the differences for its table, schema and database; it stops at the
            // consumer itself so no vertex gets an edge to itself, and at a null parent.
            while (currentReference is not null && !currentReference.Equals(consumer))
            {
                if (sourceRefToDiffLookup.TryGetValue(currentReference, out var difference))
                {
                    yield return (difference, dependency);                       
                }
                else
                {
                    // A missing link is not fatal by itself: depending on the options it is
                    // ignored, logged or thrown, and with the first two the walk carries on to the
                    // parent.
                    HandleModelValidationFailure(
                        logger,
                        SensitiveString.From($"Difference matching reference {currentReference} not found: this may indicate a partial object model."),
                        options);
            }

                // Runs whether or not a difference was found, so one missing level does not hide
                // the levels above it.
                currentReference = currentReference.Parent();
        }
    }
    }


    /// <summary>
    ///     Handles the situation where there are references in the differences that cannot be found either in source or target.
    ///     Throws an exception if the deployment options are set to throw an error on warnings.
    /// </summary>
    static void HandleModelValidationFailure(IRgcLogger logger, SensitiveString failure, DeploymentOptions deploymentOptions)
    {
        // Any level added to the enum without a case here fails as an assertion rather than being
        // treated as ignore.
        switch (deploymentOptions.ModelValidationWarningLevel)
        {
            case ModelValidationWarningLevel.Ignore:
                return;
            case ModelValidationWarningLevel.Log:
                logger.LogSupportInfoForRgDevelopers(failure);
                return;
            case ModelValidationWarningLevel.Fail:
                throw new RgcException(ErrorCode.InvalidModelFile, failure);
            default:
                throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unsupported model validation warning level \"{deploymentOptions.ModelValidationWarningLevel}\""));
        }
    }

    /// <summary>
    ///     Builds a DifferenceConsumerGraph programatically using QuikGraph. We use this to then generate an ordered list of steps, based on their dependencies between each other.
    /// </summary>
    /// <param name="differences">
    ///     Exception is thrown if we can't find difference matching DBO reference in form
    ///     db.schema.table.column
    /// </param>
    /// <param name="sourceDependencies">Dependencies from the source model</param>
    /// <param name="options">Options for deployment</param>
    /// <param name="logger">Object for logging debug information</param>
    public static DifferenceConsumerGraph Build(
        DatabaseObjectListPropertyDifference differences,
        IDependencies sourceDependencies,
        DeploymentOptions options,
        IRgcLogger logger)
    {
        // in order to link a consumer to its dependency, we need to find its corresponding difference
        var objectDifferencesWithSources = ExtractObjectDiffsWithSourceReferences.Run(differences);

        // ToDictionary throws on a repeated key, so two differences with the same source reference
        // stop the build here instead of one silently replacing the other.
        var sourceRefToDiffLookup = objectDifferencesWithSources.ToDictionary(x => x.Reference, x => x);

        var graph = new BidirectionalGraph<DifferenceConsumerGraph.Vertex, DifferenceConsumerGraph.Edge>();

        // Every vertex has to be in the graph before any edge is added, because an edge can point
        // at a vertex that appears later in the list.
        foreach (var vertex in objectDifferencesWithSources)
        {
            graph.AddVertex(vertex);
        }

        // because we want to map from the consumes (dependency) to the consumer (difference), we need to create this relationship in a fill up loop afterwards
        foreach (var vertex in objectDifferencesWithSources)
        {
            AddEdges(logger, graph, sourceRefToDiffLookup, sourceDependencies, vertex, options);
        }

        try
        {
            // Building the consumer graph is where a cycle shows up; the catch dumps every edge so
            // the loop can be traced before failing.
            return new DifferenceConsumerGraph(graph);
        }
        catch (NonAcyclicGraphException)
        {
            logger.DumpGraphEdges(graph);
            throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("RebuildPlanGenerator found cycle in difference dependencies."));
                }
            }

    static void AddEdges(
        IRgcLogger logger,
        BidirectionalGraph<DifferenceConsumerGraph.Vertex, DifferenceConsumerGraph.Edge> graph,
        Dictionary<ObjectReference, DifferenceConsumerGraph.Vertex> sourceRefToDiffLookup,
        IDependencies sourceDependencies, DifferenceConsumerGraph.Vertex consumer,
        DeploymentOptions options)
    {
        // Dependencies are looked up by the consumer's source reference, the same key used in the
        // lookup, so edges only join differences that both have a source reference.
        var deps = sourceDependencies[consumer.Reference];

        foreach (var (difference, dependency) in GetConsumedDifferences(consumer.Reference, logger, sourceRefToDiffLookup, deps, options))
        {
            DifferenceConsumerGraph.Edge newEdge = new(consumer, difference, dependency);
            // The parent walk can reach the same difference through several dependencies, and the
            // same edge is only added once.
            if (!graph.ContainsEdge(newEdge))
            {
                graph.AddEdge(newEdge);
            }
        }
    }
}

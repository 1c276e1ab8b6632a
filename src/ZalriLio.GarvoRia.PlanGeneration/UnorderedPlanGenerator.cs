/*
 * Turns a database comparison result into plan steps. Each difference is visited recursively:
 * objects only in the source become CreateStep, objects only in the target become DropStep, and
 * objects that differ are split into child differences. Each child either gets its own steps or is
 * escalated, which folds it into its parent's AlterStep. Steps are returned in traversal order,
 * with each child's steps coming before its parent's AlterStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration;

internal sealed class UnorderedPlanGenerator : IPlanGenerator
{
    /// <summary>
    /// Consulted once for each child of a differing object. A true answer suppresses the child's
    /// own steps.
    /// </summary>
    private IEscalationDecider _escalationDecider;

    public UnorderedPlanGenerator(IEscalationDecider escalationDecider)
    {
        _escalationDecider = escalationDecider;
    }

    public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options,
        IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
    {
        // Only the object differences are planned. The database-level properties are used solely
        // as context for escalation decisions.
        return PlanInner(differences.Objects, targetDependencies,
            new EscalationDecisionContext(differences.DatabaseLevelProperties), progress);
    }

    private IEnumerable<PlanStep> PlanInner(DatabaseObjectListPropertyDifference differences,
        IDependencies targetDependencies, EscalationDecisionContext context, IRgcProgressReporter progress)
    {
        return PlanInner(differences.Objects, targetDependencies, context, progress);
    }

    private IEnumerable<PlanStep> PlanInner(IEnumerable<DatabaseObjectPropertyDifference> differences,
        IDependencies targetDependencies, EscalationDecisionContext context, IRgcProgressReporter progress)
    {
        // Equal differences are excluded from the total because the Equal case reports no
        // progress. This keeps the count matched to the reports sent to this reporter.
        EventCounterProgressReporter p = progress.CountUpToThrottled(
            differences.Count(d => d.DifferenceType != DifferenceType.Equal),
            (int numberSkipped) => $"{numberSkipped} more plan steps generated. Next:");

        List<PlanStep> result = [];

        // AddRange enumerates each lazy iterator immediately. Progress reports and escalation
        // decisions therefore happen during this call, not when the caller enumerates the result.
        foreach (DatabaseObjectPropertyDifference difference in differences)
        {
            result.AddRange(PlanInner(difference, targetDependencies, context, p));
        }

        return result;
    }

    private IEnumerable<PlanStep> PlanInner(DatabaseObjectPropertyDifference difference,
        IDependencies targetDependencies, EscalationDecisionContext context, IProgress<string> progress)
    {
        switch (difference.DifferenceType)
        {
            case DifferenceType.OnlyInSource:
                progress.Report($"Generating plan step to create {difference.SourceName}");
                yield return new CreateStep(difference.ReconstructSourceObject(), null);
                break;
            case DifferenceType.OnlyInTarget:
                progress.Report($"Generating plan step to drop {difference.TargetName}");
                yield return new DropStep(difference.ReconstructTargetObject(), null);
                break;
            case DifferenceType.Different:
                progress.Report($"Generating plan steps to alter {difference.TargetName}");

                // Properties that hold nested objects are excluded here because those are planned
                // as children. Only scalar-like property changes count as the object's own
                // differences.
                bool hasOwnDifferences = difference.Properties.Where(x =>
                        x.Value is not DatabaseObjectListPropertyDifference and not DatabaseObjectPropertyDifference)
                    .Any(p => p.Value.DifferenceType != DifferenceType.Equal);

                bool hasNameDifference = DatabaseComparer.CalculateNameDiff(difference.SourceReference,
                    difference.TargetReference).DifferenceType != DifferenceType.Equal;

                bool isEscalated = false;

                // Children come from two sources: the elements of list properties and single
                // nested-object properties.
                List<DatabaseObjectPropertyDifference> children = difference.Properties
                    .Select(x => x.Value)
                    .OfType<DatabaseObjectListPropertyDifference>()
                    .SelectMany(x => x.Objects)
                    .ToList();

                DatabaseObjectPropertyDifference[] nestedObjectDifferences =
                [
                    .. difference.Properties.Select(x => x.Value).OfType<DatabaseObjectPropertyDifference>()
                ];
                
                children.AddRange(nestedObjectDifferences);

                foreach (DatabaseObjectPropertyDifference child in children)
                {
                    // An escalated child produces no steps of its own. The parent must then emit
                    // an AlterStep even if nothing else about it changed.
                    if (_escalationDecider.ShouldEscalate(difference, child, context))
                    {
                        isEscalated = true;
                        continue;
                    }

                    // Child steps report to a fresh Progress instance. Only top-level differences
                    // advance the throttled counter created by the caller.
                    foreach (PlanStep x in PlanInner(child, targetDependencies, context, new Progress<string>()))
                    {
                        yield return x;
                    }
                }

                // Example: a table whose only change is one non-escalated column yields just the
                // column's step. If that column is escalated instead, only the table's AlterStep
                // is yielded.
                if (hasOwnDifferences || hasNameDifference || isEscalated)
                {
                    yield return new AlterStep(difference);
                }

                break;
            case DifferenceType.Equal:
                // There are no steps for this difference
                break;
            // Any difference type not handled above fails with an assertion instead of being
            // silently skipped.
            default:
                throw RgcAssertions.UnhandledException(
                    SensitiveString.KnownSafe(
                        $"Unsupported difference type \"{difference.DifferenceType}\""));
        }
    }
}

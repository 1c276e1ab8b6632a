/*
 * Plan step records derived from PlanStep, most of them taking optional dependencies on other
 * steps, plus data describing a table rebuild.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api
{
    /// <summary>
    /// Wraps one property difference whose data must be moved.
    /// </summary>
    public sealed record TransferDataStep(DatabaseObjectPropertyDifference Difference,
        IEnumerable<PlanStep>? DependentOn = null): PlanStep(DependentOn);

    public sealed record UnbindStep(DatabaseObject ToUnbind, ObjectReference ToUnbindFrom, IEnumerable<PlanStep>? DependentOn = null) : PlanStep(DependentOn);

    public sealed record RebindStep(DatabaseObject ToRebind, ObjectReference ToRebindTo, IEnumerable<PlanStep>? DependentOn = null) : PlanStep(DependentOn);

    /// <summary>
    /// Always passes null dependencies and labels a section with a title and an object reference.
    /// </summary>
    public record SectionMarkerStep(string SectionTitle, ObjectReference Name) : PlanStep(DependentOn: null);

    /// <summary>
    /// Pairs the steps to run before a rebuild with the reasons for it; SuppressWarnings defaults
    /// to false.
    /// </summary>
    public record TableRebuildInfo(PlanStep[] OperationsBeforeRebuild, string[] RebuildReasons, bool SuppressWarnings = false);
}

/*
 * Describes a plan step that renames an object from its old reference to its new one, optionally
 * after other steps.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// Change an object's name
/// </summary>
public sealed record RenameStep(ObjectReference OldName, ObjectReference NewName,
    IEnumerable<PlanStep> DependentOn = null) : PlanStep(DependentOn)
{
    /// <summary>
    /// The record copy constructor copies members shallowly, so the copy shares the same
    /// DependentOn sequence.
    /// </summary>
    public override RenameStep Copy() => new(this);
}

using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// A step to create a new object, with a list of dependencies which will also be created, if not already existing.
/// </summary>
public sealed record CreateStep(DatabaseObject ToCreate,
    IEnumerable<PlanStep> DependentOn = null) : PlanStep(DependentOn)
{
    public override CreateStep Copy() => new(this);
}

using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// Remove an object no longer present in the source database
/// </summary>
public sealed record DropStep(
    DatabaseObject ToDrop,
    IEnumerable<Dependency> Dependencies,
    IEnumerable<PlanStep> DependentOn = null
) : PlanStep(DependentOn)
{
    public override DropStep Copy() => new(this);
}

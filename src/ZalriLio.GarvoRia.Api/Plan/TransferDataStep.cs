using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Comparison;

namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// A step to copy all data within a table or similar object, producing data-copying scripts like
/// INSERT SELECT... for each.
/// </summary>
public sealed record TransferDataStep(DatabaseObjectPropertyDifference Difference,
    IEnumerable<PlanStep> DependentOn = null) : PlanStep(DependentOn)
{
    public override TransferDataStep Copy() => new(this);
}

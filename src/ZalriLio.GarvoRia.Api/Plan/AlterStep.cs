using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// Perform an in-place alteration of an object, typically unique to SQL databases (objects located by a pre-determined
/// name, instead of an ID).
/// </summary>
public sealed record AlterStep(DatabaseObjectPropertyDifference ObjectDifference) : PlanStep
{
    public override AlterStep Copy() => new(this);
}

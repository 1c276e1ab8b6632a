namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// Pseudo-step for including in output plan as a note or header (doesn't represent an actual step taken)
/// </summary>
public record HeaderStep(string Comment) : PlanStep()
{
    public override HeaderStep Copy() => new(this);
}

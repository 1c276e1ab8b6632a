namespace ZalriLio.GarvoRia.Api.Plan;

/// <summary>
/// A section marker splits the plan into sections, with scripts for a section being run as a block, or as
/// a sequence of independent scripts based on whether the script is being run in transactional mode or not.
/// </summary>
public record SectionMarkerStep(string SectionTitle) : PlanStep
{
    public override SectionMarkerStep Copy() => new(this);
}

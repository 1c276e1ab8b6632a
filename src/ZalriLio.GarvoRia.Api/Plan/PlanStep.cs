/*
 * Plan steps are records that can copy themselves, each optionally listing the steps it depends
 * on.
 */
namespace ZalriLio.GarvoRia.Api.Plan
{
    public abstract record PlanStep(IEnumerable<PlanStep>? DependentOn = null)
    {
        public abstract PlanStep Copy();
    }

    public record FooterStep : PlanStep
    {
        /// <summary>
        /// The record copy constructor gives a shallow copy, so the copy shares the original's
        /// DependentOn sequence.
        /// </summary>
        public override FooterStep Copy() => new(this);
    }
}

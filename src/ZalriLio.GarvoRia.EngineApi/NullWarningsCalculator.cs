/*
 * Warnings calculator that reports nothing, returning an empty sequence for every plan step.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Plan;

namespace ZalriLio.GarvoRia.EngineApi;

public class NullWarningsCalculator : IWarningsCalculator
{
    public IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep) => Enumerable.Empty<StepWarning>();
}

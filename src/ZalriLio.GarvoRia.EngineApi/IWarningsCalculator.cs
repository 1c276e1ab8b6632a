/*
 * Produces the warnings to attach to a plan step; the null implementation yields none.
 */
#nullable enable
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Plan;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IWarningsCalculator
{
    IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep);
}

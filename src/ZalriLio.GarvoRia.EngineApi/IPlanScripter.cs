/*
 * Turns one plan step into a sequence of script strings; an extension method scripts whole lists
 * of steps.
 */
#nullable enable
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Plan;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IPlanScripter
{
    IEnumerable<string> Script(PlanStep step);
}

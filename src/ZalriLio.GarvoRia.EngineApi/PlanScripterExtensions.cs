/*
 * Scripts a list of plan steps by concatenating each step's script strings in step order.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Plan;

namespace ZalriLio.GarvoRia.EngineApi;

public static class PlanScripterExtensions
{
    public static IEnumerable<string> Script(this IPlanScripter scripter, IEnumerable<PlanStep> steps)
    {
        // SelectMany is lazy, so steps are scripted only as the result is enumerated, and again on
        // each enumeration.
        return steps.SelectMany(scripter.Script);
    }
}

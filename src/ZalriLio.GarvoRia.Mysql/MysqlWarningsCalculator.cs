/*
 * Reports no warnings for any MySQL plan step. Each call returns a new empty array.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Plan;
using ZalriLio.GarvoRia.EngineApi;

namespace ZalriLio.GarvoRia.Mysql;

public class MysqlWarningsCalculator : IWarningsCalculator
{
    public IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep)
    {
        return new StepWarning[0];
    }
}

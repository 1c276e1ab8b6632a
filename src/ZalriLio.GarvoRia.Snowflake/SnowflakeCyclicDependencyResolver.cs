/*
 * Cycle resolver for Snowflake whose Resolve leaves each given cycle component unchanged.
 */
namespace ZalriLio.GarvoRia.Snowflake;

using DbSpecificInterfaces;

public class SnowflakeCyclicDependencyResolver : ICyclicDependencyResolver
{
    public void Resolve(PlanStepGraph cycleComponent)
    {
    }
}

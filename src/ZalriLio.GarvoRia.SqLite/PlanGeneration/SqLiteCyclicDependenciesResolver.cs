using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.SqLite.PlanGeneration;

/// <summary>
/// Leaves cycles among plan steps as they are; with no dependencies there are none.
/// </summary>
public class SqLiteCyclicDependenciesResolver : ICyclicDependencyResolver
{
    public void Resolve(PlanStepGraph cycleComponent)
    {
    }
}

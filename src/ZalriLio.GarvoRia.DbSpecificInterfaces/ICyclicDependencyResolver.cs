namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Works on the graph in place, since Resolve returns nothing.
/// </summary>
public interface ICyclicDependencyResolver
{
    /// <summary>
    ///     Resolve cyclic dependencies found in steps.
    /// </summary>
    /// <param name="cycleComponent">Steps to break up as much as possible</param>
    void Resolve(PlanStepGraph cycleComponent);
}

using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IPlanScripter
{
    /// <summary>
    /// One step can yield several script strings, or none.
    /// </summary>
    IEnumerable<string> Script(PlanStep step, PlanScriptingContext context);
}

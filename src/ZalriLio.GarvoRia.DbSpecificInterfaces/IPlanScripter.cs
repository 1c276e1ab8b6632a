using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Turns a plan into a sequence of SQL statements...
/// </summary>
public interface IPlanScripter
{
    /// <summary>
    /// Turns a step into a collection of one or more SQL statements...
    /// One step can yield several script strings, or none.
    /// </summary>
    /// <param name="step">The step to be scripted...</param>
    /// <param name="context">The scripting context, including the schemas of the intended comparands</param>
    /// <returns>The SQL statements corresponding to the supplied transformation</returns>
    IEnumerable<string> Script(PlanStep step, PlanScriptingContext context);
}

public static class PlanScripterExtensions
{
    /// <summary>
    /// Lazy. Steps are scripted in order only as the result is enumerated, and every enumeration
    /// scripts them again.
    /// </summary>
    public static IEnumerable<string> Script(
        this IPlanScripter scripter,
        IEnumerable<PlanStep> steps,
        PlanScriptingContext context
        ) => steps.SelectMany(x => scripter.Script(x, context));
}

public record PlanScriptingContext(
    DeploymentOptions Options,
    string[] Schemas,
    PropertyBagDifference DatabaseLevelProperties
);

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.PlanScripting;

/// <summary>
/// Knows how ot script out all the different sorts of <see cref="PlanStep"/>, <br/>
/// by dispatching to an <see cref="ObjectScripter{T}"/> that is good at scripting a <br/>
/// particular sort of object.
/// </summary>
public abstract class PlanScripter : IPlanScripter
{
	protected abstract IObjectScripter[] Scripters { get; }
	public IEnumerable<string> Script(PlanStep step, PlanScriptingContext context)
	{
		// Every scripter is asked, not just the first match, so overlapping Matches rules surface
		// as an error instead of silently picking one.
		IObjectScripter[] scripters = [.. Scripters.Where(scripter => scripter.Matches(step))];
		RgcAssertions.FailIf(
			scripters.Length != 1,
			() => SensitiveString
				.From($"Don't know how to script out plan step [{step.StepDescription()}] : {scripters.Length.KnownSafe()} scripters matched"));
		// Reached only when exactly one scripter matched.
		return scripters.Single().Sql(step, context);
	}
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.PlanScripting;

/// <summary>
/// Knows how to script a particular type of <see cref="PlanStep"/>, to bring about <br/>
/// the referenced <see cref="EditedObject"/>s in the source db to have the same <br/>
/// definition as that in the target db.
/// </summary>
public abstract partial class ObjectScripter<T> : IObjectScripter where T : PlanStep
{
	/// <summary>
	/// Decides whether this scripter handles the step; exactly one registered scripter may match
	/// any step, or scripting fails.
	/// </summary>
	protected abstract bool Matches(
		T step);
	protected abstract IEnumerable<string> Sql(T step, PlanScriptingContext context);

	/// <summary>
	/// The cast throws if dispatch sends a step that is not a T, so Matches must only accept T
	/// steps.
	/// </summary>
	public IEnumerable<string> Sql(PlanStep step, PlanScriptingContext context)
		=> Sql((T)step, context);

	public bool Matches(PlanStep step) => step is T typedStep && Matches(typedStep);
}

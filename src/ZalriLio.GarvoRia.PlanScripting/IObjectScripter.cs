/*
 * Contract for scripting one kind of plan step: Matches picks it, Sql emits its statements.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.PlanScripting;

public interface IObjectScripter
{
	bool Matches(
		PlanStep step);
	/// <summary>
	/// PlanScripter calls this only on the one scripter whose Matches returned true.
	/// </summary>
	IEnumerable<string> Sql(
		PlanStep step,
		PlanScriptingContext context);
}

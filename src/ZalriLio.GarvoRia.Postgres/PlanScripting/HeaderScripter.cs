/*
 * Starts each script with the step's comment as an SQL comment line, then turns
 * check_function_bodies off. Function bodies are then not validated at CREATE time, while objects
 * they reference may not exist yet.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class HeaderScripter : ObjectScripter<HeaderStep>
{
    protected override bool Matches(HeaderStep subType)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(HeaderStep step, PlanScriptingContext context)
    {
        return new[] { "-- " + step.Comment, "SET check_function_bodies = false;" };
    }
}

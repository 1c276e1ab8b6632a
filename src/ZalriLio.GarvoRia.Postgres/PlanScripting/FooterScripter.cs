/*
 * Ends each script with a blank line and turns check_function_bodies back on, undoing the header's
 * setting. It matches every footer step.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class FooterScripter : ObjectScripter<FooterStep>
{
    protected override bool Matches(FooterStep subType)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(FooterStep step, PlanScriptingContext context)
    {
        return new[] { "", "SET check_function_bodies = true;" };
    }
}

/*
 * Matches every footer step and scripts nothing for it. A MySQL plan therefore ends with no
 * closing statements.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal class FooterScripter : ObjectScripter<FooterStep>
{
    protected override bool Matches(FooterStep subType)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(FooterStep step, PlanScriptingContext context)
    {
        return new string[] { };
    }
}

/*
 * Matches every header step and writes its Comment as a single SQL comment line prefixed with "--
 * ".
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal class HeaderScripter : ObjectScripter<HeaderStep>
{
    protected override bool Matches(HeaderStep subType)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(HeaderStep step, PlanScriptingContext context)
    {
        return new[] { "-- " + step.Comment };
    }
}

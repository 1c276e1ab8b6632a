/*
 * Handles every footer step by emitting no SQL at all.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting;

class FooterScripter : ObjectScripter<FooterStep>
{
    protected override bool Matches(FooterStep step)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(FooterStep step,
        PlanScriptingContext context)
    {
        // An empty sequence adds no lines to the script.
        return Array.Empty<string>();
    }
}

/*
 * Takes every header step and writes its comment as one SQL line comment, so a comment of x gives
 * the line "-- x".
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

class HeaderScripter : ObjectScripter<HeaderStep>
{
    protected override bool Matches(HeaderStep step)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(HeaderStep step,
        PlanScriptingContext context)
    {
        return new[] { $"-- {step.Comment}" };
    }
}

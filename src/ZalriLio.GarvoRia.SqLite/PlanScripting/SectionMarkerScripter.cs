/*
 * Takes every section-marker step and writes three lines for it: two empty strings, then a SQL
 * comment holding the section title and the step's name in readable form, followed by "...".
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

class SectionMarkerScripter : ObjectScripter<SectionMarkerStep>
{
    protected override bool Matches(SectionMarkerStep step)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(SectionMarkerStep step,
        PlanScriptingContext context)
    {
        var bigNameToUse = step.Name.AsBigObjectName();

        return new[]
        {
            "",
            "",
            $"-- deployment: {step.SectionTitle} {bigNameToUse.ToHumanReadableString()}...",
        };
    }
}

/*
 * Turns each section marker step into two blank lines followed by a "-- deployment:" comment
 * naming the section title and the object, so that sections stand apart in the script.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal class SectionMarkerScripter : ObjectScripter<SectionMarkerStep>
{
    protected override bool Matches(SectionMarkerStep subType)
    {
        return true;
    }

    protected override IEnumerable<string> Sql(SectionMarkerStep step, PlanScriptingContext context)
    {
        var name = step.Name.AsBigObjectName();
        // When OmitSchemaNames is set, the first name part is dropped. For example, parts s and t
        // leave just t.
        if (context.Options.OmitSchemaNames)
        {
            name = new(name.Parts.Skip(1).ToArray());
        }

        return new[]
        {
            "",
            "",
            $"-- deployment: {step.SectionTitle} {name.ToHumanReadableString()}..."
        };
    }
}

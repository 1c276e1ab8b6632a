/*
 * Turns every section marker step into a notice raised from an anonymous plpgsql block, preceded
 * by two empty strings.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class SectionMarkerScripter : ObjectScripter<SectionMarkerStep>
{
    protected override bool Matches(SectionMarkerStep subType) => true;

    protected override IEnumerable<string> Sql(SectionMarkerStep step, PlanScriptingContext context)
    {
        // The title and the readable name form one message ending in an ellipsis, quoted as a
        // literal so that quotes in names cannot end it early.
        var rawMessage = step.SectionTitle + " " + step.Name.AsBigObjectName().ToHumanReadableString() + "...";
        var message = ScriptingHelpers.EscapeStringLiteral(rawMessage);
        return new[] {"", "", "DO language plpgsql $$BEGIN RAISE NOTICE " + message + ";END$$;"};
    }
}

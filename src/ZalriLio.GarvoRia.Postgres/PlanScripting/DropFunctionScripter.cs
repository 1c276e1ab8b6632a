/*
 * Drops a Postgres function with DROP FUNCTION. Its full name goes through FormatFunctionName
 * instead of the plain Escaped call the other drop scripters use.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropFunctionScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType)
    {
        return subType.ToDrop.ObjectType == PostgresObjectTypes.OTFunction;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return "DROP FUNCTION " + step.ToDrop.FullName.FormatFunctionName() + ";";
    }
}

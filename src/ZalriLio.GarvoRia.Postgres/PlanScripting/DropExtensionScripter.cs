/*
 * Drops a Postgres extension with DROP EXTENSION on its escaped full name. Without CASCADE,
 * Postgres rejects it while objects outside the extension still depend on its members.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropExtensionScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType)
    {
        return subType.ToDrop.ObjectType == PostgresObjectTypes.OTExtension;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return "DROP EXTENSION " + step.ToDrop.FullName.Escaped() + ";";
    }
}

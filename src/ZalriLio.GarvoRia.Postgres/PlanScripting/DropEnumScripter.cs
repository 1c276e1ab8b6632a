/*
 * Drops a Postgres enum type with DROP TYPE on its escaped full name. Without CASCADE, Postgres
 * refuses while any column or function still depends on the type, so those must be gone first.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropEnumScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType)
    {
        return subType.ToDrop.ObjectType == PostgresObjectTypes.OTEnum;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return "DROP TYPE " + step.ToDrop.FullName.Escaped() + ";";
    }
}

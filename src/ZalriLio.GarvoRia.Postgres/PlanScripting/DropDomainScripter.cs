/*
 * Drops a Postgres domain with a plain DROP DOMAIN on its escaped full name. Without CASCADE,
 * Postgres refuses while any column still uses the domain, so those dependents must be removed by
 * earlier steps.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropDomainScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTDomain;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return "DROP DOMAIN " + step.ToDrop.FullName.Escaped() + ";";
    }
}

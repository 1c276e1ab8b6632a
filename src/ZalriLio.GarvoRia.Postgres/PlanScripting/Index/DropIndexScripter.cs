/*
 * Scripts a dropped index as DROP INDEX followed by its escaped full name. PostgreSQL's DROP INDEX
 * takes no table, so the name alone identifies the index.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.Index;

internal class DropIndexScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTIndex;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return "DROP INDEX " + step.ToDrop.FullName.Escaped() + ";";
    }
}

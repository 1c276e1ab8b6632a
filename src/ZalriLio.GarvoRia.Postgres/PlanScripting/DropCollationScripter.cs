/*
 * Drops a collation with one DROP COLLATION statement, escaping the whole full name of the object
 * being dropped.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class DropCollationScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        // Selected by object type alone, unlike the column scripters, which match on the shape of
        // the name.
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTCollation;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        yield return $"DROP COLLATION {step.ToDrop.FullName.Escaped()};";
    }
}

/*
 * Scripts a single DROP AGGREGATE statement for drop steps whose object type is aggregate.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.Aggregate;

public class DropAggregateScripter: ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType)
    {
        return subType.ToDrop.ObjectType == PostgresObjectTypes.OTAggregate;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // Uses the same function-name formatter as the create scripter, so both name the aggregate
        // the same way.
        var name = PostgresFunctionNameManipulation.FormatFunctionName(step.ToDrop.FullName);
        yield return "DROP AGGREGATE " + name + ";";
    }
}

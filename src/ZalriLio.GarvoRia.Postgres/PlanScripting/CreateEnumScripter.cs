/*
 * Scripts creation of a Postgres enum type as CREATE TYPE ... AS ENUM over its escaped values,
 * followed by ALTER TYPE ... OWNER TO when an owner is set.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateEnumScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTEnum;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var e = step.ToCreate.AsEnum();

        // Values keep the model's order, and each is escaped as a string literal, because Postgres
        // orders enum values by their declaration order.
        var values = string.Join(", ", e.Values.Select(ScriptingHelpers.EscapeStringLiteral));
        yield return $"CREATE TYPE {e.Name.Escaped()} AS ENUM ({values});";
        if (e.FormattedOwner != null)
            yield return $"ALTER TYPE {e.Name.Escaped()} OWNER TO {e.FormattedOwner};";
    }
}

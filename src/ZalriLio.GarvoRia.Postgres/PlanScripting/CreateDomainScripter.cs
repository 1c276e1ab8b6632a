/*
 * Scripts creation of a Postgres domain as CREATE DOMAIN over its formatted type, with the COLLATE
 * clause passed through Optional. It is followed by an ALTER DOMAIN ... OWNER TO statement when
 * the domain has an owner.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateDomainScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTDomain;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var domain = step.ToCreate.AsDomain();
        yield return $"CREATE DOMAIN {domain.Name.Escaped()} AS {domain.FormattedType}"
                     + $"{Optional($" COLLATE {domain.FormattedCollation}")};";
        // The owner needs a separate statement because CREATE DOMAIN has no owner clause. With a
        // null FormattedOwner, the domain stays owned by the role running the script.
        if (domain.FormattedOwner != null)
            yield return $"ALTER DOMAIN {domain.Name.Escaped()} OWNER TO {domain.FormattedOwner};";
    }
}

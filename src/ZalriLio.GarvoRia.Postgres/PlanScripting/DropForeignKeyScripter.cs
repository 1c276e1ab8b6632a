/*
 * Drops a foreign key with ALTER TABLE ... DROP CONSTRAINT, deriving both the table name and the
 * constraint name from the key's single full name.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropForeignKeyScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTForeignKey;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // Single throws unless the full name has exactly one component.
        var fullForeignKeyName = step.ToDrop.FullName.Single();

        // The last name part is the constraint and all earlier parts form the table. For example,
        // parts public, orders, fk_customer give table public.orders and constraint fk_customer.
        var fullTableName = new ObjectName(fullForeignKeyName.Parts.SkipLast(1).ToArray());
        var justForeignKeyName = new ObjectName(fullForeignKeyName.Parts.Last());
        yield return $"ALTER TABLE {fullTableName.Escaped()} DROP CONSTRAINT {justForeignKeyName.Escaped()};";
    }
}

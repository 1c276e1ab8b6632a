/*
 * Drops a primary key by splitting its full name into the table part and the key part, then
 * emitting ALTER TABLE ... DROP CONSTRAINT. Despite its general name, it matches only primary key
 * drop steps; foreign keys go to DropForeignKeyScripter.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropConstraintScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTPrimaryKey;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var (table, primaryKey) = step.ToDrop.FullName.Split(
            PostgresObjectTypes.OTTable,
            PostgresObjectTypes.OTPrimaryKey
        );
        yield return $"ALTER TABLE {table.Escaped()} DROP CONSTRAINT {primaryKey.Escaped()};";
    }
}

/*
 * Scripts a schema drop step as a single DROP SCHEMA statement on the escaped full name.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropSchemaScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) =>
        step.ToDrop.ObjectType == PostgresObjectTypes.OTSchema;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // No CASCADE is added; the statement carries only the schema name.
        yield return  "DROP SCHEMA " + step.ToDrop.FullName.Escaped() + ";";
    }
}

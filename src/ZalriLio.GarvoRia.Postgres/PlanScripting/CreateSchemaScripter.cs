/*
 * Scripts a schema create step as a single CREATE SCHEMA statement on the escaped full name.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateSchemaScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) =>
        step.ToCreate.ObjectType == PostgresObjectTypes.OTSchema;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        // Only the name is scripted; no owner or other properties appear.
        yield return  "CREATE SCHEMA " + step.ToCreate.FullName.Escaped() + ";";
    }
}

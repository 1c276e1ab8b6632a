/*
 * Turns a create step for a schema into one CREATE SCHEMA statement: Matches keeps only steps
 * whose object is a schema, and Sql yields the quoted name.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;
using System;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Snowflake;

public class CreateSchemaScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == SnowflakeObjectTypes.OTSchema;
    }
    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        // Single throws unless the full name holds exactly one name, and each of that name's parts
        // is quoted.
        yield return $"CREATE SCHEMA {step.ToCreate.FullName.Single().Escaped()};";
    }
}

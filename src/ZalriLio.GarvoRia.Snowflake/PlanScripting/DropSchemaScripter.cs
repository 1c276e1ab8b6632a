/*
 * Turns a drop step for a schema into one DROP SCHEMA statement naming the escaped schema.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting;

sealed class DropSchemaScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == SnowflakeObjectTypes.OTSchema;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // Single throws unless the schema's full name has exactly one entry.
        yield return $"DROP SCHEMA {SnowflakeNameEscaping.Escaped(step.ToDrop.FullName.Single())};";
    }
}

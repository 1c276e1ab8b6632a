/*
 * Scripts creation of a primary key as ALTER TABLE ... ADD CONSTRAINT ... PRIMARY KEY over its
 * column names. The public static Sql overload lets other code build the same statement from a
 * PrimaryKey without a create step.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class CreatePrimaryKeyScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTPrimaryKey;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        yield return Sql(new PrimaryKey(step.ToCreate));
    }

    public static string Sql(PrimaryKey pk)
    {
        var columns = ScriptingHelpers.ScriptColumns(pk.ColumnNames);

        return $"ALTER TABLE {pk.TableName.Escaped()} ADD CONSTRAINT {pk.Name.Escaped()} PRIMARY KEY ({columns});";
    }
}

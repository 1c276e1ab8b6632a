/*
 * Scripts removal of a primary key as ALTER TABLE ... DROP PRIMARY KEY. The key is identified only
 * through its table, whose name is escaped with the context.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropPrimaryKeyScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == MysqlObjectTypes.OTPrimaryKey;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var primaryKey = step.ToDrop.AsPrimaryKey();
        yield return "ALTER TABLE " + primaryKey.TableName.Escaped(context) + " DROP PRIMARY KEY;";
    }
}

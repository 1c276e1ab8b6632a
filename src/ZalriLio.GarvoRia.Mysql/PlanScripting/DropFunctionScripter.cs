/*
 * Scripts DROP FUNCTION for a drop step whose object is a MySQL function. The function name is
 * escaped with the scripting context, and object type alone decides the match.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropFunctionScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == MysqlObjectTypes.OTFunction;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var function = step.ToDrop.AsFunction();
        yield return "DROP FUNCTION " + function.Name.Escaped(context) + ";";
    }
}

/*
 * Scripts DROP PROCEDURE for a drop step whose object is a MySQL procedure. The procedure name is
 * escaped with the scripting context, and object type alone decides the match.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropProcedureScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == MysqlObjectTypes.OTProcedure;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var procedure = step.ToDrop.AsProcedure();
        yield return "DROP PROCEDURE " + procedure.Name.Escaped(context) + ";";
    }
}

/*
 * Scripts DROP TABLE for a drop step whose object is a MySQL table. The table name is escaped with
 * the scripting context, and object type alone decides the match.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropTableScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == MysqlObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var table = step.ToDrop.AsTable();
        yield return "DROP TABLE " + table.Name.Escaped(context) + ";";
    }
}

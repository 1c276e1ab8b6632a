/*
 * Emits DROP DATABASE for a database drop step.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropDatabaseScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == MysqlObjectTypes.OTDatabase;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var db = step.ToDrop.AsDatabase();
        // As with creation, only the bare database name is escaped, without the context.
        yield return "DROP DATABASE " + Escaped(db.Name) + ";";
    }
}

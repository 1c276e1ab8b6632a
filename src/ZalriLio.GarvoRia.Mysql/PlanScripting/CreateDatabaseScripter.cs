/*
 * Emits CREATE DATABASE for a database creation step.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal class CreateDatabaseScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == MysqlObjectTypes.OTDatabase;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var db = step.ToCreate.AsDatabase();
        // The database name is escaped without the scripting context, unlike the table names
        // escaped by the other scripters.
        yield return "CREATE DATABASE " + Escaped(db.Name) + ";";
    }
}

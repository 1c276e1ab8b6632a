/*
 * Scripts a column removal as ALTER TABLE ... DROP COLUMN.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropColumnScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.FullName.Matches(MysqlObjectTypes.OTTable, MysqlObjectTypes.OTColumn);

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // The dropped object is wrapped as a TableColumn only to read its table name and column
        // name.
        var column = new TableColumn(step.ToDrop);

        yield return $"ALTER TABLE {Escaped(column.TableName, context)} DROP COLUMN {Escaped(column.Name)};";
    }
}

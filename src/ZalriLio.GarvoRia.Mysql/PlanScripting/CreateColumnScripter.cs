/*
 * Scripts a new column as ALTER TABLE ... ADD COLUMN, using the same definition builder as column
 * alteration.
 */
using System.Collections.Generic;using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateColumnScripter : ObjectScripter<CreateStep>
{
    /// <summary>
    /// Matches on the shape of the full name, a table followed by a column, rather than on an
    /// object type.
    /// </summary>
    protected override bool Matches(CreateStep step) => step.ToCreate.FullName.Matches(MysqlObjectTypes.OTTable, MysqlObjectTypes.OTColumn);

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        // The created object is wrapped as a TableColumn to read its table name, column name and
        // properties.
        var column = new TableColumn(step.ToCreate);

        var columnDefinition = ColumnScriptingHelpers.ColumnDefinition(column.Name, column);

        yield return $"ALTER TABLE {Escaped(column.TableName, context)} ADD COLUMN {columnDefinition};";
    }
}

/*
 * Scripts a new table as a CREATE TABLE statement listing every column definition from
 * ColumnScriptingHelpers, with an optional table comment. When the table has a primary key, a
 * second statement from CreatePrimaryKeyScripter is added after it.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateTableScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == MysqlObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var table = step.ToCreate.AsTable();
        var columns = table.Columns.Select(x => ColumnScriptingHelpers.ColumnDefinition(x.Name, x));
        // Each column goes on its own line, indented four spaces. For example, two columns give a
        // newline, four spaces, the first column, a comma, a newline, four spaces, the second
        // column and a final newline.
        var columnsString = "\n    " + string.Join(",\n    ", columns) + "\n";
        var comment = !string.IsNullOrEmpty(table.Comment) ? " COMMENT = " + ScriptingHelper.EscapeStringLiteral(table.Comment) : "";
        var tableName = table.Name.Escaped(context);
        yield return $"CREATE TABLE {tableName} ({columnsString}){comment};";

        // The key statement is yielded after CREATE TABLE because it alters the table that
        // statement creates.
        if (table.PrimaryKey != null)
        {
            yield return CreatePrimaryKeyScripter.Sql(table.PrimaryKey, context);
        }
    }
}

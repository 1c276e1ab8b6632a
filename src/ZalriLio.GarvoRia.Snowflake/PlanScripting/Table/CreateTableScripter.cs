/*
 * Scripts a create step for a table as one CREATE TABLE statement. The step's object is wrapped as
 * a Table, each column is written as its escaped name followed by its raw type, and the columns
 * form an indented list in parentheses.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting.Table;

public class CreateTableScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == SnowflakeObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(CreateStep step,
        PlanScriptingContext context)
    {
        var table = step.ToCreate.AsTable();

        var formattedColumns = ListColumns(table.Columns);

        // The verbatim string has no line breaks, so the statement's line breaks all come from
        // ListColumns.
        yield return $@"CREATE TABLE {SnowflakeNameEscaping.Escaped(table.Name)} {formattedColumns};";
    }

    private static string ListColumns(TableColumn[] columns)
    {
        // With columns ID NUMBER and NAME TEXT this gives the escaped ID, " NUMBER", then ",\n
        // ", then the escaped NAME and " TEXT"; with no columns it is empty.
        var joinedColumns = string.Join(",\n    ", columns.Select(column => $@"{SnowflakeNameEscaping.Escaped(column.Name)} {column.FormattedType}"));

        // The layout puts each column on its own line indented four spaces, and the closing
        // parenthesis on a line of its own.
        return $@"(
    {joinedColumns}
)";
    }
}

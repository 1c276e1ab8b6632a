using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting.Table;

public class CreateTableScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == SqLiteObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(CreateStep step,
        PlanScriptingContext context)
    {
        var table = step.ToCreate.AsTable();

        var formattedColumns = ListColumns(table.Columns);

        yield return $@"CREATE TABLE {table.Name.ToEscapedString()} {formattedColumns};";
    }

    /// <summary>
    /// One column per line, indented by four spaces, e.g. (\n    "A" INTEGER,\n    "B" TEXT\n).
    /// </summary>
    private static string ListColumns(TableColumn[] columns)
    {
        // Only names are escaped; the type text is written as the parser read it.
        var joinedColumns = string.Join(",\n    ", columns.Select(column => $@"{column.Name.ToEscapedString()} {column.FormattedType}"));

        return $@"(
    {joinedColumns}
)";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting.Table;

/// <summary>
/// Adds a column to an existing table. The column's full name holds the table, then the column.
/// </summary>
public class CreateColumnScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.FullName.Matches(SnowflakeObjectTypes.OTTable, SnowflakeObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(CreateStep step,
        PlanScriptingContext context)
    {
        var column = new TableColumn(step.ToCreate);

        yield return $@"ALTER TABLE {SnowflakeNameEscaping.Escaped(column.TableName)} ADD COLUMN {SnowflakeNameEscaping.Escaped(column.Name)} {column.FormattedType};";
    }
}

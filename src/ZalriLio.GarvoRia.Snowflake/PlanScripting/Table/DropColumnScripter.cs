using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting.Table;

/// <summary>
/// Drops a column from a table that stays. The column's full name holds the table, then the column.
/// </summary>
public class DropColumnScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.FullName.Matches(SnowflakeObjectTypes.OTTable, SnowflakeObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(DropStep step,
        PlanScriptingContext context)
    {
        var (table, column) = step.ToDrop.FullName.Split(SnowflakeObjectTypes.OTTable, SnowflakeObjectTypes.OTColumn);

        yield return $@"ALTER TABLE {SnowflakeNameEscaping.Escaped(table)} DROP COLUMN {SnowflakeNameEscaping.Escaped(column)};";
    }
}

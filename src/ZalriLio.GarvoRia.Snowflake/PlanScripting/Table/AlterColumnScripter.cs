using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting.Table;

/// <summary>
/// A column's only property is its type, so a changed column is given the source's type. Snowflake
/// takes MODIFY for ALTER and lets SET DATA TYPE be left out.
/// </summary>
public class AlterColumnScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == SnowflakeObjectTypes.OTColumn;
    }

    protected override IEnumerable<string> Sql(AlterStep step,
        PlanScriptingContext context)
    {
        var (table, columnName) = step.ObjectDifference.TargetReference.Split(SnowflakeObjectTypes.OTTable, SnowflakeObjectTypes.OTColumn);
        var column = new TableColumn(step.ObjectDifference.ReconstructSourceObject());

        yield return $@"ALTER TABLE {SnowflakeNameEscaping.Escaped(table)} MODIFY COLUMN {SnowflakeNameEscaping.Escaped(columnName)} {column.FormattedType};";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

/// <summary>
/// Scripts ADD COLUMN for a new column of an existing table; SQLite appends it after the others.
/// </summary>
sealed class CreateColumnScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.FullName.Matches(SqLiteObjectTypes.OTTable, SqLiteObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var column = new TableColumn(step.ToCreate);
        yield return $"ALTER TABLE {column.TableName.ToEscapedString()} ADD COLUMN {column.Name.ToEscapedString()} {column.FormattedType};";
    }
}

/*
 * Scripts a SQLite column drop: Matches takes a drop step whose full name is a table followed by a
 * column, and Sql splits that name the same way into one ALTER TABLE ... DROP COLUMN statement
 * with both names escaped.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

sealed class DropColumnScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.FullName.Matches(SqLiteObjectTypes.OTTable, SqLiteObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var (table, column) = step.ToDrop.FullName.Split(SqLiteObjectTypes.OTTable, SqLiteObjectTypes.OTColumn);
        yield return $"ALTER TABLE {table.ToEscapedString()} DROP COLUMN {column.ToEscapedString()};";
    }
}

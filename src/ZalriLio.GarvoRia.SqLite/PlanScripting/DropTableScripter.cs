/*
 * Scripts a SQLite table drop: Matches takes drop steps for table objects, and Sql yields one DROP
 * TABLE statement on the escaped name.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

sealed class DropTableScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == SqLiteObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // Single throws unless the full name has exactly one part.
        yield return $"DROP TABLE {step.ToDrop.FullName.Single().ToEscapedString()};";
    }
}

/*
 * Emits one DROP VIEW statement for a drop step whose object is a view, with the view name escaped
 * for the scripting context.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropViewScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == MysqlObjectTypes.OTView;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var view = step.ToDrop.AsView();
        yield return $"DROP VIEW {MysqlNameEscaping.Escaped(view.Name, context)};";
    }
}

/*
 * Emits one DROP TRIGGER statement for a drop step whose object is a trigger, with the trigger
 * name escaped for the scripting context.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropTriggerScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == MysqlObjectTypes.OTTrigger;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var trigger = step.ToDrop.AsTrigger();
        yield return $"DROP TRIGGER {MysqlNameEscaping.Escaped(trigger.Name, context)};";
    }
}

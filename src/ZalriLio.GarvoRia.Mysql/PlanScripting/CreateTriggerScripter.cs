/*
 * Turns a trigger create step into one CREATE TRIGGER statement. The trigger and table names are
 * escaped for the context, and timing, event and orientation come from the trigger's properties.
 * The body passes through MaybeRemoveSchemasInObjectText, so the context decides whether schema
 * qualifiers inside it are kept.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateTriggerScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == MysqlObjectTypes.OTTrigger;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var trigger = step.ToCreate.AsTrigger();
        yield return $"CREATE TRIGGER {MysqlNameEscaping.Escaped(trigger.Name, context)}\n{trigger.ActionTiming} {trigger.Action} ON {MysqlNameEscaping.Escaped(trigger.Table, context)}\n" +
                     $"FOR EACH {trigger.ActionOrientation}\n{trigger.ActionStatement.MaybeRemoveSchemasInObjectText(context)};";
    }
}

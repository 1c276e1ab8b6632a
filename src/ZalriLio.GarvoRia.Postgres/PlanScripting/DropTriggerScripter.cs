/*
 * Emits one DROP TRIGGER statement for a dropped trigger, returned as a one-element array. The
 * statement names the table or view the trigger sits on, because PostgreSQL identifies a trigger
 * by its name together with its table.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting
{
    internal sealed class DropTriggerScripter : ObjectScripter<DropStep>
    {
        protected override bool Matches(DropStep subType)
        {
            return subType.ToDrop.ObjectType == PostgresObjectTypes.OTTrigger;
        }
        
        protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
        {
            var trigger = step.ToDrop.AsTrigger();

            return new[]
            {
                $"DROP TRIGGER {trigger.Name.Escaped()} ON {trigger.TableOrViewName.Escaped()};"
            };
        }
    }
}

/*
 * Generates the CREATE TRIGGER statement for a new trigger from the trigger model. It assembles
 * the event list, the optional DEFERRABLE, REFERENCING and WHEN lines, and the procedure call. The
 * create-step path passes orReplace as false, so no OR REPLACE is written.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Postgres.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting
{
    internal class CreateTriggerScripter : ObjectScripter<CreateStep>
    {
        protected override bool Matches(CreateStep step)
        {
            return step.ToCreate.ObjectType == PostgresObjectTypes.OTTrigger;
        }

        protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
        {
            var trigger = step.ToCreate.AsTrigger();
            yield return Sql(trigger, false);
        }
        
        private static string Sql(Trigger trigger, bool orReplace)
        {
            var eventsClause = GetEventsClause(trigger);
            var functionClause = GetFunctionClause(trigger);

            // CONSTRAINT is inserted for constraint triggers. When an old-table reference exists,
            // the new-table part continues the same REFERENCING clause, so the keyword appears
            // once. When there is no old-table reference, the new-table part carries REFERENCING
            // itself.
            return $"CREATE {(orReplace ? "OR REPLACE " : "")}{(trigger.IsConstraintTrigger ? "CONSTRAINT " : "")}TRIGGER {trigger.Name.Escaped()}\n" +
                   $"{trigger.Timing} {eventsClause}\n" +
                   $"ON {trigger.TableOrViewName.Escaped()}{OptionalString.OptionalLine($"DEFERRABLE {trigger.DeferrableType}")}{OptionalString.OptionalLine($"REFERENCING OLD TABLE AS {trigger.OldTableReference}")}{(trigger.OldTableReference == null ? OptionalString.OptionalLine($"REFERENCING NEW TABLE AS {trigger.NewTableReference}") : OptionalString.OptionalLine($"NEW TABLE AS {trigger.NewTableReference}"))}\n" +
                   $"FOR EACH {trigger.Level}{OptionalString.OptionalLine($"WHEN ({trigger.WhenCondition})")}\n" +
                   $"EXECUTE PROCEDURE {functionClause};";


        }

        private static string GetEventsClause(Trigger trigger)
        {
            // Only the UPDATE event is expanded. With events INSERT and UPDATE and update columns
            // a and b, the result is INSERT OR UPDATE OF a, b, with each column escaped.
            var events = trigger.Events
                .Select(x => x == "UPDATE" ? AddUpdateColumns(x, trigger) : x)
                .ToArray();

            return string.Join(" OR ", events);
        }

        private static string AddUpdateColumns(string @event, Trigger trigger)
        {
            // With null update columns the bare UPDATE is kept, so the trigger fires on an update
            // of any column.
            if (trigger.UpdateColumns != null) return @event + " OF " + string.Join(", ", trigger.UpdateColumns.Select(x => x.Escaped()));
            
            return @event;
        }

        private static string GetFunctionClause(Trigger trigger)
        {
            // Each argument is written as an escaped string literal, and the function is named
            // without its argument signature.
            var functionArguments = trigger.FunctionArguments.Select(ScriptingHelpers.EscapeStringLiteral);
            var argumentClause = string.Join(", ", functionArguments);
            return trigger.FunctionNameWithoutArgs.Escaped() + "(" + argumentClause + ")";
        }
        
    }
}

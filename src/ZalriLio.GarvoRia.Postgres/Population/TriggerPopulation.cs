/*
 * Reads trigger rows from the catalog query and turns each one into a Model.Trigger. The tgtype
 * bitmask is decoded into timing, events and row or statement level, the WHEN condition is cut out
 * of the definition text, and the packed argument bytes are split into strings. PopulateTriggers
 * fetches the rows and FindTriggers does the per-row work, returning every trigger in one
 * DatabaseObjectList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class TriggerPopulation
{
    public static async Task<DatabaseObjectList> PopulateTriggers(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        return FindTriggers(await connection.QueryAsync<Trigger>(catalogQueryProvider.TriggerQuery()));
    }

    private static DatabaseObjectList FindTriggers(IEnumerable<Trigger> triggers)
    {
        var dbObjectList = new List<DatabaseObject>();
        foreach (var trigger in triggers)
        {
            // Bit 0 clear means a statement-level trigger.
            var forEach = trigger.TgType.HasFlag(TgType.Row) ? "ROW" : "STATEMENT";
            // Events come out in this fixed order, not in bit order. For example, tgtype 21 (Row 1
            // + Insert 4 + Update 16) yields ROW and the events [UPDATE, INSERT], and because
            // neither Before nor Instead is set it reads as AFTER.
            var events = new[]
            {
                (TgType.Delete, "DELETE"),
                (TgType.Update, "UPDATE"),
                (TgType.Insert, "INSERT"),
                (TgType.Truncate, "TRUNCATE"),
            }.Where(x => trigger.TgType.HasFlag(x.Item1)).Select(x => x.Item2).ToList();

            // Before is tested first, so a mask with both the Before and Instead bits reads as
            // BEFORE; no timing bit at all means AFTER.
            var timingEvent = trigger.TgType switch
            {
                { } when trigger.TgType.HasFlag(TgType.Before) => "BEFORE",
                { } when trigger.TgType.HasFlag(TgType.Instead) => "INSTEAD OF",
                _ => "AFTER",
            };

            var triggerFunctionArguments = ParseFunctionArgs(trigger.TgNArgs, trigger.TgArgs);

            // The greedy .* runs to the last ") EXECUTE ", so parentheses nested inside the
            // condition stay in the capture; without a WHEN clause the condition is null.
            var triggerDefinitionWhenMatch = Regex.Match(trigger.TriggerDef, @" WHEN \((.*)\) EXECUTE ");
            var triggerDefinitionWhenCondition = triggerDefinitionWhenMatch.Success ? triggerDefinitionWhenMatch.Groups[1].Value : null;

            string? deferrableKeyword = null;
            // A trigger that is not deferrable gets no keyword (null).
            if (trigger.TgDeferrable)
                deferrableKeyword = !trigger.TgInitDeferred ? "INITIALLY IMMEDIATE" : "INITIALLY DEFERRED";
            {
                dbObjectList.Add(Model.Trigger.Build(
                    trigger.RelNspName,
                    trigger.Relname,
                    trigger.Tgname,
                    timingEvent,
                    events,
                    forEach,
                    trigger.ProNspName,
                    trigger.ProName,
                    triggerFunctionArguments,
                    triggerDefinitionWhenCondition,
                    deferrableKeyword,
                    trigger.TgIsConstraint,
                    trigger.TgOldTable,
                    trigger.TgNewTable,
                    trigger.UpdateColumns
                    ));
            }
        }
        return new DatabaseObjectList(dbObjectList);
    }

    /// <summary>
    /// tgArgs holds each argument followed by a zero byte. For example, the bytes 'a',0,'b','c',0
    /// give ["a", "bc"], and an empty array gives no arguments. The parsed count must equal
    /// tgNArgs.
    /// </summary>
    private static string[] ParseFunctionArgs(int tgNArgs, byte[] tgArgs)
    {
        var tgArguments = new List<string>();

        // Without throwOnInvalidBytes, malformed UTF-8 decodes to replacement characters instead
        // of throwing.
        var encoding = new UTF8Encoding(false);

        var i = 0;
        while (i < tgArgs.Length)
        {
            var nullIndex = Array.IndexOf<byte>(tgArgs, 0, i);
            var tgArgument = encoding.GetString(tgArgs, i, nullIndex - i);

            tgArguments.Add(tgArgument);
            i = nullIndex + 1;
        }
        RgcAssertions.FailIf(tgArguments.Count != tgNArgs, $"Expected to parse {tgNArgs} from tgargs, but got {tgArguments.Count}".KnownSafe());
        return tgArguments.ToArray();
    }


    private record Trigger(
        string Tgname,
        string Relname,
        string RelNspName,
        TgType TgType,
        string? ProName,
        string? ProNspName,
        short TgNArgs,
        byte[] TgArgs,
        bool TgDeferrable,
        bool TgInitDeferred,
        bool TgIsConstraint,
        string TriggerDef,
        string? TgOldTable,
        string? TgNewTable,
        string[]? UpdateColumns);

    /// <summary>
    /// Each value is one bit of the tgtype mask; Instead is bit 6 even though it is declared right
    /// after Before.
    /// </summary>
    [Flags]
    private enum TgType : short
    {
        Row = 1 << 0,
        Before = 1 << 1,
        Instead = 1 << 6,
        Insert = 1 << 2,
        Delete = 1 << 3,
        Update = 1 << 4,
        Truncate = 1 << 5
    }
}

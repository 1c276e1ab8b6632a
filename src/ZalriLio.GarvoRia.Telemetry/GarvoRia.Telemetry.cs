/*
 * Builds string-keyed property bags for telemetry and reports failed CLI verbs through a client
 * interface. FurSupport prefixes keys or merges bags, with later bags overwriting earlier keys.
 * TrackExceptionWithEvent merges caller details with details taken from the exception. It sends an
 * exception record only for RgcException, then always sends a "<verb>-failed" event that also
 * carries the stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Telemetry {
    public record FurData(Dictionary<string, string> Payload) {
        /// <summary>
        /// Each access creates a new dictionary, so changing one None payload never affects
        /// another.
        /// </summary>
        public static FurData None => new FurData(new Dictionary<string, string>());
    }

    public static class FurSupport {
        /// <summary>
        /// Every key becomes "prefix.key": prefix "cli" turns "code" into "cli.code".
        /// </summary>
        public static FurData ApplyPrefixToFurData(string prefix, FurData input) => new FurData(input.Payload.ToDictionary(kvp => prefix+"."+kvp.Key, kvp => kvp.Value));

        public static FurData CombineFurData(params FurData[] furData) {
            var combined = new Dictionary<string, string>();
            foreach(var fd in furData)
            {
                foreach(var kvp in fd.Payload)
                {
                    // Indexer assignment rather than Add, so a duplicate key takes the value from
                    // the last argument instead of throwing.
                    combined[kvp.Key] = kvp.Value;
                }
            }

            return new FurData(combined);
        }
    }

    public interface IRgcTelemetryClient: IAsyncDisposable {
        void TrackException(ZalriLio.GarvoRia.Error.RgcException exception, IDictionary<string, string>? properties = null);
        void TrackEvent(string eventName, IDictionary<string, string>? properties = null);
    }

    public static class RgcTelemetryClientExtensions {
        /// <summary>
        /// Track the given exception (only if it is of the correct type) and a failure event for the verb, with the exception details added.
        /// </summary>
        /// <param name="client">Telemetry client to use</param>
        /// <param name="verb">CLI verb being executed</param>
        /// <param name="e">Exception to record</param>
        /// <param name="exceptionDetails">Pass in any extra properties for this usage event.</param>
        public static void TrackExceptionWithEvent(this IRgcTelemetryClient client, string verb, Exception e, FurData exceptionDetails) {
            // The derived details come second, so their "verb", "code" or "type" values replace
            // same-named keys the caller passed.
            exceptionDetails = FurSupport.CombineFurData(
                exceptionDetails,
                GetExceptionDetails(verb, e)
            );

            switch (e) {
                case ZalriLio.GarvoRia.Error.RgcException c:
                    client.TrackException(c, exceptionDetails.Payload);
                    break;
            }
            // The stack goes only into the event, not the exception record; a null StackTrace gets
            // a placeholder.
            var props = FurSupport.CombineFurData(
                exceptionDetails,
                new FurData(new Dictionary<string, string> {
                    {"stack", e.StackTrace ?? "<stack trace missing>"}
                })
            );
            client.TrackEvent(verb + "-failed", props.Payload);
        }

        private static FurData GetExceptionDetails(string verb, Exception exception) {
            var payload = new Dictionary<string, string>{
                {"verb", verb}
            };

            switch (exception) {
                case ZalriLio.GarvoRia.Error.RgcException rgc:
                    payload.Add("code", rgc.ErrorCode.ToString());
                    break;
                default:
                    payload.Add("type", exception.GetType().ToString());
                    break;
            }

            payload.Add("command-caller", GetUsageCommandCaller());

            foreach (System.Collections.DictionaryEntry pair in exception.Data) {
                // Only SensitiveString entries are copied, as SafeValue. A null key becomes
                // "[null]", and these entries can overwrite "verb" or "code".
                if (pair.Value is ZalriLio.GarvoRia.Error.SensitiveString sensitiveValue) payload[pair.Key?.ToString() ?? "[null]"] = sensitiveValue.SafeValue;
            }

            return new FurData(payload);
        }

        /// <summary>
        /// Falls back to "standalone" when the variable is unset.
        /// </summary>
        public static string GetUsageCommandCaller() => Environment.GetEnvironmentVariable("GARVORIA_CALLER") ?? "standalone";
    }
}

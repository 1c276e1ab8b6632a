/*
 * Wraps a telemetry client so that each exception and event is first written to the support log,
 * with its error code or event name plus its properties, and then forwarded unchanged. Disposal
 * passes straight to the wrapped client.
 */
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli.AppInsights;

/// <summary>
/// Writes each telemetry item to the debug log, then hands it on to the real client.
/// </summary>
public class LoggingTelemetryClient(IRgcLogger? logger, IRgcTelemetryClient underlying) : IRgcTelemetryClient
{
    public void TrackException(RgcException exception, IDictionary<string, string>? properties = null)
    {
        logger?.LogSupportInfoForRg($"Telemetry exception {exception.ErrorCode}: {Describe(properties)}");
        underlying.TrackException(exception, properties);
    }

    public void TrackEvent(string eventName, IDictionary<string, string>? properties = null)
    {
        logger?.LogSupportInfoForRg($"Telemetry event {eventName}: {Describe(properties)}");
        underlying.TrackEvent(eventName, properties);
    }

    public ValueTask DisposeAsync() => underlying.DisposeAsync();

    /// <summary>
    /// A null dictionary gives an empty string. Otherwise entries appear in the dictionary's
    /// enumeration order, so {a=1, b=2} gives "a=1, b=2".
    /// </summary>
    private static string Describe(IDictionary<string, string>? properties) =>
        string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(x => $"{x.Key}={x.Value}"));
}

/*
 * Passes exception and event tracking to an Application Insights TelemetryClient. On disposal it
 * flushes pending telemetry but waits at most three seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli;

public class RgcTelemetryClient : IRgcTelemetryClient
{
    private readonly TelemetryClient underlying;

    public RgcTelemetryClient(TelemetryClient underlying)
    {
        this.underlying = underlying;
    }
    
    public async ValueTask DisposeAsync()
    {
        var flushTask = underlying.FlushAsync(CancellationToken.None);
        var delayTask = Task.Delay(TimeSpan.FromSeconds(3));
        // WhenAny returns whichever task finishes first, and the second await observes it. If the
        // flush finishes first, its exception is rethrown. If the delay wins, disposal returns
        // while the flush is still pending.
        await await Task.WhenAny(flushTask, delayTask);
    }

    public void TrackException(RgcException exception, IDictionary<string, string> properties = null)
    {
        underlying.TrackException(exception, properties);
    }

    public void TrackEvent(string eventName, IDictionary<string, string> properties = null)
    {
        underlying.TrackEvent(eventName, properties);
    }
}

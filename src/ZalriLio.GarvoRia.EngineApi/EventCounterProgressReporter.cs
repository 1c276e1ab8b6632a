/*
 * Turns a stream of string messages into percentage progress by counting how many have arrived
 * against an expected total, forwarding each as a PercentComplete to a wrapped reporter.
 */
#nullable enable
using System;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.EngineApi;

public class EventCounterProgressReporter : IProgress<string>
{
    private readonly IRgcProgressReporter _innerProgress;
    private readonly int _numberOfEventsExpected;
    private int _numberOfEventsReceived;

    public EventCounterProgressReporter(IRgcProgressReporter innerProgress, int numberOfEventsExpected)
    {
        _innerProgress = innerProgress;
        _numberOfEventsExpected = numberOfEventsExpected;
        _numberOfEventsReceived = 0;
    }

    public void Report(string message)
    {
        // The percentage is taken before this event is counted, so the first report shows 0; for
        // example, with 4 expected, the third call reports 2/4, which is 50. Min caps it at 100
        // when more events arrive than expected.
        var percentageComplete = 100f * Math.Min((float)_numberOfEventsReceived / _numberOfEventsExpected, 1.0f);
        _innerProgress.Report(new PercentComplete((byte)percentageComplete, message));
        _numberOfEventsReceived++;
    }
}

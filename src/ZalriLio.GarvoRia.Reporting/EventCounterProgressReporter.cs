/*
 * Turns a stream of messages into progress percentages by counting calls against an expected total
 * and forwarding each message to the inner reporter.
 */
namespace ZalriLio.GarvoRia.Reporting;

public class EventCounterProgressReporter : IProgress<string>
{
    readonly IRgcProgressReporter _innerProgress;
    readonly int _numberOfEventsExpected;
    int _numberOfEventsReceived;

    public EventCounterProgressReporter(IRgcProgressReporter innerProgress, int numberOfEventsExpected)
    {
        _innerProgress = innerProgress;
        _numberOfEventsExpected = numberOfEventsExpected;
    }

    public void Report(string message)
    {
        // The count is read before it is incremented, so the first report is 0%; with 4 expected,
        // the fourth call gives 75, and extra calls stay capped at 100.
        var percent = 100 * Math.Min(_numberOfEventsReceived / (float)_numberOfEventsExpected, 1);
        _innerProgress.Report(new PercentComplete((byte)percent, message));
        _numberOfEventsReceived++;
    }
}

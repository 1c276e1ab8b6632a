/*
 * Fluent helpers that wrap an IRgcProgressReporter in subrange, counting or throttling decorators,
 * so a chain such as counter, then throttle, then the inner reporter can be built in one call.
 */
namespace ZalriLio.GarvoRia.Reporting;

public static class RgcProgressReporterExtensions
{
    public static IRgcProgressReporter Partition(this IRgcProgressReporter inner, byte low, byte high) => new SubrangeProgressReporter(low, high, inner);

    public static EventCounterProgressReporter CountUpTo(this IRgcProgressReporter inner, int numberOfExpectedEvents) => new(inner, numberOfExpectedEvents);

    /// <summary>
    /// Without a summary function, the summaries sent for dropped reports carry an empty message.
    /// </summary>
    public static IRgcProgressReporter Throttle(this IRgcProgressReporter inner, int delayMilliseconds, Func<int, string>? summaryMessage = null) =>
        new ThrottledProgressReporter(inner, delayMilliseconds, summaryMessage ?? (_ => ""));

    public static EventCounterProgressReporter CountUpToThrottled(this IRgcProgressReporter inner,
        int numberOfExpectedEvents,
        Func<int, string>? summaryMessage = null,
        int throttleIfMoreThan = 20,
        int delayMilliseconds = 100
    )
    {
        // Throttling is added only above the threshold: with the defaults, 20 expected events all
        // reach the inner reporter, while 21 are limited by the 100 ms delay.
        return new EventCounterProgressReporter(
            numberOfExpectedEvents > throttleIfMoreThan ? inner.Throttle(delayMilliseconds, summaryMessage) : inner,
            numberOfExpectedEvents);
    }
}

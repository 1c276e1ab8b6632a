/*
 * Fluent wrappers around a progress reporter that map progress into a subrange, turn counted
 * string events into percentages, throttle bursts of reports, or combine counting with throttling
 * when many events are expected. The wrappers chain, so a caller can give a phase 20 to 60 percent
 * and then count n events within it, as in inner.Partition(20, 60).CountUpToThrottled(n).
 */
#nullable enable
using System;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.EngineApi;

public static class RgcProgressReporterExtensions
{
    /// <summary>
    /// The bounds are checked by the subrange reporter's constructor: high must not exceed 100, and
    /// low must not exceed high.
    /// </summary>
    public static IRgcProgressReporter Partition(this IRgcProgressReporter inner, byte low, byte high) =>
        new SubrangeProgressReporter(low, high, inner);

    public static EventCounterProgressReporter CountUpTo(this IRgcProgressReporter inner, int numberOfExpectedEvents) =>
        new(inner, numberOfExpectedEvents);

    public static IRgcProgressReporter Throttle(this IRgcProgressReporter inner, int delayMilliseconds,
                                                Func<int, string>? summaryMessage = null) =>
        new ThrottledProgressReporter(inner, delayMilliseconds, summaryMessage ?? (_ => ""));

    public static EventCounterProgressReporter CountUpToThrottled(this IRgcProgressReporter inner,
                                                                  int numberOfExpectedEvents,
                                                                  Func<int, string>? summaryMessage = null,
                                                                  int throttleIfMoreThan = 20,
                                                                  int delayMilliseconds = 100) =>
        new EventCounterProgressReporter(numberOfExpectedEvents > throttleIfMoreThan
                                             ? inner.Throttle(delayMilliseconds, summaryMessage)
                                             : inner, numberOfExpectedEvents);
}

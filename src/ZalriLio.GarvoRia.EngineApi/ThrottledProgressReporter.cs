/*
 * Passes progress reports to a wrapped reporter at most once per delay interval and counts the
 * ones it drops. Once the interval has passed, it first forwards a summary message built from that
 * count and then the current report. An injectable clock decides when the interval has passed.
 */
#nullable enable
using System;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.EngineApi;

public class ThrottledProgressReporter : IRgcProgressReporter
{
    private readonly TimeSpan _delay;
    private readonly IRgcProgressReporter _inner;
    private readonly IClock _clock;
    private readonly Func<int, string>? _summaryMessage;
    /// <summary>
    /// Starting at MinValue guarantees that the very first report is forwarded.
    /// </summary>
    private DateTime _nextReportTime = DateTime.MinValue;
    private int _numberOfDroppedReportsSinceLastReported;

    public ThrottledProgressReporter(IRgcProgressReporter inner,
                                     int delayMilliseconds,
                                     Func<int, string>? summaryMessage,
                                     IClock? clock = null)
    {
        _inner = inner;
        _delay = TimeSpan.FromMilliseconds(delayMilliseconds);
        _summaryMessage = summaryMessage;
        _clock = clock ?? new SystemClock();
    }

    public void Report(PercentComplete value)
    {
        // For example, with a 100 ms delay and reports at 0, 30, 60 and 120 ms, the one at 0 is
        // forwarded and sets the next time to 100. The reports at 30 and 60 are dropped, and at
        // 120 the summary for 2 drops is sent before the report itself.
        if (_clock.Now > _nextReportTime)
        {
            if (_numberOfDroppedReportsSinceLastReported > 0)
            {
                // The summary keeps the current report's percentage and replaces only its message.
                _inner.Report(value with { Message = _summaryMessage!(_numberOfDroppedReportsSinceLastReported) });
            }

            _inner.Report(value);
            // The next allowed time is measured from when this report was sent, not from when the
            // last one was due.
            _nextReportTime = _clock.Now + _delay;
            _numberOfDroppedReportsSinceLastReported = 0;
        }
        else
        {
            _numberOfDroppedReportsSinceLastReported++;
        }
    }
}

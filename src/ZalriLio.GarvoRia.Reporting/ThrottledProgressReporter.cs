/*
 * Rate-limits progress reports. A report is forwarded only after the delay has passed since the
 * last forwarded one, and reports in between are dropped and counted. When reporting resumes, a
 * summary built from the dropped count is sent first with the new percentage, and then the report
 * itself, so the inner reporter learns how many updates it missed.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Reporting;

public class ThrottledProgressReporter : IRgcProgressReporter
{
    [NotNull]
    readonly IClock _clock;

    readonly IRgcProgressReporter _inner;
    readonly int _delayMilliseconds;
    readonly Func<int, string> _summaryMessage;
    int _nextReportTime;
    int _numberOfDroppedReportsSinceLastReported;
    bool _hasReported;

    public ThrottledProgressReporter([NotNull]IRgcProgressReporter inner, int delayMilliseconds, [NotNull]Func<int, string> summaryMessage, [CanBeNull]IClock? clock = null)
    {
        _inner = inner;
        _delayMilliseconds = delayMilliseconds;
        _summaryMessage = summaryMessage;
        _clock = clock ?? new SystemClock();
        _nextReportTime = -1;
    }

    public void Report(PercentComplete value)
    {
        // The first report always passes. The unchecked subtraction keeps the comparison correct
        // when TickCount wraps: with the next time at 100 and the clock at 150, the difference is
        // 50, so the report passes.
        if (!_hasReported || unchecked(_clock.TickCount - _nextReportTime) > 0)
        {
            if (_numberOfDroppedReportsSinceLastReported>0)
            {
                _inner.Report(value with {Message = _summaryMessage(_numberOfDroppedReportsSinceLastReported)});
            }
            _inner.Report(value);                
            // The clock is read again after forwarding, so the delay is counted from when the
            // inner reports finish.
            _nextReportTime = unchecked(_clock.TickCount + _delayMilliseconds);
            _numberOfDroppedReportsSinceLastReported = 0;
            _hasReported = true;
        }
        else
        {
            _numberOfDroppedReportsSinceLastReported++;
        }
    }
}

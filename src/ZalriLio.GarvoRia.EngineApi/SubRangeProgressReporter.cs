/*
 * Maps progress from 0 to 100 onto a narrower low-to-high band of a wrapped reporter, so one phase
 * of work fills only its share of the overall bar. The constructor checks the band with the
 * project's assertion helper before storing it.
 */
#nullable enable
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.EngineApi;

public class SubrangeProgressReporter : IRgcProgressReporter
{
    private readonly byte _high;
    private readonly IRgcProgressReporter _inner;
    private readonly byte _low;

    public SubrangeProgressReporter(byte low, byte high, IRgcProgressReporter inner)
    {
        if (high > 100)
        {
            RgcAssertions.Fail(SensitiveString.KnownSafe("High end of range cannot be greater than 100"));
        }
        if (low > high)
        {
            RgcAssertions.Fail(SensitiveString.KnownSafe("Low end of range must be less than high end"));
        }

        _low = low;
        _high = high;
        _inner = inner;
    }

    public void Report(PercentComplete value)
    {
        var proportion = value.Percent / 100f;
        // The result is linear and truncated by the byte cast. For example, with a band of 20 to
        // 60 and 50 percent in, 20 + 40 × 0.5 gives 40; with a band of 20 to 50 and 33 percent,
        // 29.9 becomes 29.
        var subrangeProgress = (byte)(_low + ((_high - _low) * proportion));
        _inner.Report(value with { Percent = subrangeProgress });
    }
}

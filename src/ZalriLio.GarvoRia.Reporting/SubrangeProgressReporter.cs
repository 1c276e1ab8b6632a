/*
 * Maps a child's 0–100 progress onto the slice from low to high of the parent's range, so a nested
 * stage can report its own percentages.
 */
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.Error.SensitiveString;

namespace ZalriLio.GarvoRia.Reporting;

public class SubrangeProgressReporter : IRgcProgressReporter
{
    readonly byte _high;
    readonly IRgcProgressReporter _inner;
    readonly byte _low;

    public SubrangeProgressReporter(byte low, byte high, IRgcProgressReporter inner)
    {
        // Both bounds are checked so every mapped value for an input of 0–100 stays within 0–100.
        if (high > 100) Fail(KnownSafe("High end of range cannot be greater than 100"));
        if (low > high) Fail(KnownSafe("Low end of range must be less than high end"));

        _low = low;
        _high = high;
        _inner = inner;
    }

    public void Report(PercentComplete value)
    {
        var percentFraction = value.Percent / 100f;
        // Example: with low 20 and high 60, a child's 50 becomes 20 + 40 × 0.5 = 40; the cast to
        // byte drops any fraction.
        var newPercent = (byte)(_low + (_high - _low) * percentFraction);
        _inner.Report(value with { Percent = newPercent });
    }
}

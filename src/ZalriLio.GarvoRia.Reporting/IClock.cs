/*
 * Abstracts the tick counter that ThrottledProgressReporter reads, so callers can substitute their
 * own.
 */
using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Reporting;

[UsedImplicitly]
public interface IClock
{
    int TickCount { get; }
}

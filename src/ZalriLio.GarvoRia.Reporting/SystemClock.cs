/*
 * Default IClock, which returns Environment.TickCount, a millisecond count that wraps around.
 */
namespace ZalriLio.GarvoRia.Reporting;

public class SystemClock : IClock
{
    public int TickCount => Environment.TickCount;
}

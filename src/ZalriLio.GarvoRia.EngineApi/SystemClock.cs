#nullable enable
using System;

namespace ZalriLio.GarvoRia.EngineApi;

/// <summary>
/// Local wall-clock time, used when no clock is injected.
/// </summary>
public class SystemClock : IClock
{
    public DateTime Now => DateTime.Now;
}

/*
 * Abstracts reading the current local time, so time-dependent code can use a substitute clock.
 */
#nullable enable
using System;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IClock
{
    DateTime Now { get; }
}

/*
 * Bit flags marking which engine operations are available; values combine with bitwise OR.
 */
using System;

namespace ZalriLio.GarvoRia.Api.Engine;

[Flags]
public enum SupportedOperations
{
    None = 0,
    ModelDefault = 1,
    ModelFile = 2,
    ModelLive = 4,
    ModelFolder = 8,
    Compare = 16,
    GenerateScript = 32,
    GenerateFolder = 64,
    GenerateGoalFolder = 128,
    RunScript = 256,
    /// <summary>
    /// The sum of all nine flags: 1+2+4+...+256 = 511.
    /// </summary>
    All = 511,
}

/*
 * Flags enum in which each operation owns one bit, so any set of supported operations fits in one
 * value and combines with bitwise OR.
 */
using System;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

[Flags]
public enum SupportedOperations
{
    None               = 0,
    ModelDefault       = 0b00000000001,
    ModelFile          = 0b00000000010,
    ModelLive          = 0b00000000100,
    ModelFolder        = 0b00000001000,
    Compare            = 0b00000010000,
    GenerateScript     = 0b00000100000,
    GenerateFolder     = 0b00001000000,
    GenerateGoalFolder = 0b00010000000,
    RunScript          = 0b00100000000,
    Tables             = 0b01000000000,

    /// <summary>
    /// Sets all ten bits, giving 1023; for example, ModelDefault | Compare is 0b10001, which is 17.
    /// </summary>
    All                = ModelDefault | ModelFile | ModelLive | ModelFolder | Compare | GenerateScript | GenerateFolder | GenerateGoalFolder | RunScript | Tables
}

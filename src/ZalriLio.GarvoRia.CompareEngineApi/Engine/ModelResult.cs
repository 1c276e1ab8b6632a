/*
 * Positional record pairing model file contents with accompanying FurData.
 */
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record ModelResult(FileContents FileContents, FurData FurData);

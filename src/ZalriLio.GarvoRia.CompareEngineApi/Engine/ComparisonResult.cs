/*
 * Carries a comparison's differences, as a sequence, together with its FurData in one record.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record ComparisonResult(IEnumerable<Difference> Differences, FurData FurData);

using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

/// <summary>
/// Returned by ICompareEngine2.Tables; holds the candidate tables alongside their FurData.
/// </summary>
public record TableSummary(StaticDataCandidate[] CandidateTables, FurData FurData);

/*
 * Carries comparison output as summary rows, the serialized differences and FurData.
 */
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record ComparisonResult2(
    DiffSummary[] Summary,
    Serializable SerializedDifferences,
    FurData FurData);

/// <summary>
/// One row per difference, giving its id and type with its source and target views.
/// </summary>
public record DiffSummary(
    string DifferenceId,
    string DifferenceType,
    DiffSummaryObject InSource,
    DiffSummaryObject InTarget);

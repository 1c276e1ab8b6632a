/*
 * Candidate column, flagging default comparison key membership and whether it is generated.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record StaticDataCandidateColumn(string ColumnName, bool IsPartOfDefaultComparisonKey, bool IsGenerated);

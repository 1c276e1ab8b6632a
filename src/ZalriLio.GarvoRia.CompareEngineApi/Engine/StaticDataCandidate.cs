/*
 * Table considered for static data, with its eligibility, estimated rows and columns.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record StaticDataCandidate(string[] TableName, bool IsValidForStaticData, long EstimatedRowCount, StaticDataCandidateColumn[] Columns);

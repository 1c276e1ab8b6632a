/*
 * Describes a table considered for static data: its columns, estimated row count and whether it
 * qualifies.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api
{
    public record StaticDataCandidateTable(ObjectName TableName, bool IsValidForStaticData, long EstimatedRowCount, StaticDataCandidateTableColumn[] Columns);
    public record StaticDataCandidateTableColumn(ObjectName ColumnName, bool IsPartOfComparisonKey, bool IsGenerated);
}

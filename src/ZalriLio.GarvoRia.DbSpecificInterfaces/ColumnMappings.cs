using System.Collections;
using System.Data;
using System.Data.SqlTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Describes how a column in one IDataReader should be equated to a column in another IDataReader...
/// </summary>
/// <param name="InSourceSchema">The ordinal of the column in the source schema</param>
/// <param name="InSourceData">The ordinal of the source data reader column</param>
/// <param name="InTargetSchema">The ordinal of the column in the target schema</param>
/// <param name="InTargetData">The ordinal of the target data reader column</param>
/// <param name="Comparer">A method that compares two instances of the data; returns nonzero if they're different</param>
    public record struct ColumnMapping(
        int? InSourceSchema,
        int? InSourceData,
        int? InTargetSchema,
        int? InTargetData,
        Func<string, string, int> Comparer)
{
}

/// <summary>
/// Mappings used to compare tables, materializable views etc. whose data is compared too...
/// </summary>
public record struct ColumnMappings(
    ColumnMapping[] KeyColumns,
    ColumnMapping[] ValueColumns
)
{

}

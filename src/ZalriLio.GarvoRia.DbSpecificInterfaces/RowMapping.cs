using System.Data.SqlTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Describes how a row in one data source is aligned with a row in another
/// </summary>
/// <param name="InSource">The ordinal of the source data reader row</param>
/// <param name="InTarget">The ordinal of the target data reader row</param>
public record struct RowMapping(int? InSource, int? InTarget)
{
    /// <summary>
    /// Row exists only within a single object (i.e. not mapped to another object...)
    /// </summary>
    public bool IsUnmapped => !InSource.HasValue || !InTarget.HasValue;
    /// <summary>
    /// IsMapped is the exact negation of IsUnmapped, so a row with both ordinals null counts as
    /// unmapped.
    /// </summary>
    public bool IsMapped => InSource.HasValue && InTarget.HasValue;
};

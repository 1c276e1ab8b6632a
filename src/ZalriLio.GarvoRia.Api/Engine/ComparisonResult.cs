/*
 * Bundles a sequence of Difference items with a FurData value as one record.
 */
namespace ZalriLio.GarvoRia.Api.Engine
{
    using System.Collections.Generic;
    using Output;

    public record ComparisonResult(IEnumerable<Difference> Differences, FurData FurData);
}

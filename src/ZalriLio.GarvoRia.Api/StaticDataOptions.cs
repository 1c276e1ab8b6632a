/*
 * Lists the static-data tables; Default holds an empty array rather than null.
 */
namespace ZalriLio.GarvoRia.Api;

public record StaticDataOptions(StaticDataTable[] Tables)
{
    public static readonly StaticDataOptions Default = new(Array.Empty<StaticDataTable>());
}

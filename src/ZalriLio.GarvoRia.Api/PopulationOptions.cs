/*
 * Population settings that wrap the static-data options; Default builds on
 * StaticDataOptions.Default.
 */
namespace ZalriLio.GarvoRia.Api;

public record PopulationOptions(StaticDataOptions StaticData)
{
    public static readonly PopulationOptions Default = new(StaticDataOptions.Default);
}

namespace ZalriLio.GarvoRia.Mysql.Population;

internal static class PopulationHelpers
{
    /// <summary>
    /// Reads the catalog's YES / NO flags (IS_NULLABLE, IS_DETERMINISTIC): only "YES" is true.
    /// </summary>
    public static bool YesNoStringToBool(this string value) => value == "YES";
}

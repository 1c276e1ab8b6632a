using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
///     Filters out database object property differences that are automatically handled by the platform, and therefore
///     can be safely removed to avoid unnecessary noise.
/// </summary>
public interface IAutomaticallyHandledDifferencesFilter
{
    /// <summary>
    /// Input and output are sequences, so filtering may be deferred until the caller enumerates.
    /// </summary>
    IEnumerable<DatabaseObjectPropertyDifference> FilterAutomaticallyHandledDifferences(IEnumerable<DatabaseObjectPropertyDifference> differences);
}

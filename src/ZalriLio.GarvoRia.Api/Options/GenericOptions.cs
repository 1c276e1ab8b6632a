using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Options;

/// <summary>
/// Generic option collection
/// </summary>
[PublicAPI]
public record GenericOptions(Dictionary<string, string> Options)
{
    /// <summary>
    /// A default empty instance of GenericOptions
    /// </summary>
    public static readonly GenericOptions Default = new GenericOptions(new Dictionary<string, string>());
}

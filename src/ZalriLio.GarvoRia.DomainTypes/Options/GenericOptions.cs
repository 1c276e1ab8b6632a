/*
 * Holds free-form string options by key, with an empty default instance.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Options;

public record GenericOptions(Dictionary<string, string> Options)
{
    public static readonly GenericOptions Default = new(new Dictionary<string, string>());
}

/*
 * Describes one option: its key, aliases, display text and constraints. It also looks the option's
 * value up in a GenericOptions bag.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Options;

public record OptionMetadata(
    string Key,
    string Name,
    string Description,
    bool IsOptional = false,
    string DefaultValue = null!,
    bool IsArray = false,
    string[] AllowedValues = null!,
    bool IsVisible = true,
    string[] Aliases = null!)
{
    /// <summary>
    /// Yields Key first and then each alias in order. A null Aliases yields only Key.
    /// </summary>
    public IEnumerable<string> KeyAndAliases
    {
        get
        {
            yield return Key;
            if (Aliases != null)
            {
                foreach (var alias in Aliases)
                {
                    yield return alias;
                }
            }
        }
    }

    /// <summary>
    /// The first name that has an entry wins, so Key takes priority over any alias. On a miss,
    /// value is null and the method returns false.
    /// </summary>
    public bool TryGet(GenericOptions genericOptions, out string value)
    {
        foreach (var key in KeyAndAliases)
        {
            if (genericOptions.Options.TryGetValue(key, out value))
            {
                return true;
            }
        }

        value = null!;
        return false;
    }
}

using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.GarvoRia.Api;

/// <summary>
///     Options that specify the format serialised objects are written to.
/// </summary>
public record SerializationOptions(ObjectModelFormatOption ObjectModelFormat)
{
    /// <summary>
    /// Keys use the default case-sensitive comparer, so "JSON" is not accepted.
    /// </summary>
    private static readonly Dictionary<string, ObjectModelFormatOption> ModelFormatNameToOption = new()
    {
        { "json", ObjectModelFormatOption.Json },
        { "rgmf", ObjectModelFormatOption.Rgmf }
    };

    /// <summary>
    ///     Gets a collection of valid names on the command line to specify the serialization format.
    /// </summary>
    public static readonly IEnumerable<string> ModelFormatValidNames =
        ModelFormatNameToOption.Keys;

    public static bool TryConvertStringToObjectModelFormatOption(string? input,
        [NotNullWhen(true)] out ObjectModelFormatOption? option)
    {
        // A missing name is valid and maps to Unspecified, so callers can omit the format.
        if (input == null)
        {
            option = ObjectModelFormatOption.Unspecified;
            return true;
        }

        if (ModelFormatNameToOption.TryGetValue(input, out var resolvedOption))
        {
            option = resolvedOption;
            return true;
        }

        // An unknown name returns false with a null option, as NotNullWhen(true) allows.
        option = null;
        return false;
    }

    /// <summary>
    ///     Gets how the options are set if unset.
    /// </summary>
    public static readonly SerializationOptions Default = new(ObjectModelFormatOption.Unspecified);
}

/*
 * Builds a copy of a property dictionary with one key set, leaving the input unchanged.
 */
namespace ZalriLio.GarvoRia.Model;

using Api.Model.Properties;

using System.Linq;

internal static class PropertyDictionaryExtensions
{
    public static IReadOnlyDictionary<PropertyName, Property> With(this IReadOnlyDictionary<PropertyName, Property> input, PropertyName key, Property value)
    {
        // Removing the key first keeps ToDictionary from throwing on a duplicate when the key
        // already exists.
        return new Dictionary<PropertyName, Property>(input.Where(x => x.Key != key).Concat(new[] { new KeyValuePair<PropertyName, Property>(key, value) }).ToDictionary(x => x.Key, x => x.Value));
    }
}

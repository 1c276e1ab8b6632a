/*
 * Provides a copy-with-change helper for property dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model
{
    internal static class PropertyDictionaryExtensions
    {
        public static IPropertyDictionary With(this IPropertyDictionary input, PropertyName key, Property value)
        {
            // Drops any existing entry for the key and appends the new pair, so the key is added
            // or replaced in a new dictionary and the input is not modified.
            return new PropertyDictionary(
                input.Where(x => x.Key != key).Concat(new [] { KeyValuePair.Create(key, value) }).ToDictionary(x => x.Key, x => x.Value)
            );
        }
    }
}

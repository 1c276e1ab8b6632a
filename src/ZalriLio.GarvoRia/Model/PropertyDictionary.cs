/*
 * A read-only map from property names to properties that wraps a given dictionary or a new empty
 * one, and compares and hashes by content.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;

namespace ZalriLio.GarvoRia.Model
{
    public sealed class PropertyDictionary : ReadOnlyDictionary<PropertyName, Property>, IPropertyDictionary
    {
        /// <inheritdoc />
        public PropertyDictionary(IDictionary<PropertyName, Property> dictionary) : base(dictionary)
        {
        }

        public PropertyDictionary() : this(new Dictionary<PropertyName, Property>())
        {
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is PropertyDictionary propertyBag && Equals(propertyBag);
        }

        private bool Equals(PropertyDictionary other)
        {
            // Except yields this map's key/value pairs that are absent from the other; with equal
            // counts, none left means the contents are identical.
            return Count == other.Count && !this.Except(other).Any();
        }

        public override int GetHashCode()
        {
            // Sums the pairs' hash codes, so maps with equal entries in a different order hash
            // alike.
            return this.UnorderedHashCode();
        }
    }
}

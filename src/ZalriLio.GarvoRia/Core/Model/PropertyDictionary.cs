/*
 * A read-only dictionary of properties keyed by name, with value equality that ignores entry
 * order.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Core.Model
{
    public sealed class PropertyDictionary : ReadOnlyDictionary<PropertyName, Property>, IPropertyDictionary
    {
        public PropertyDictionary() : base(new Dictionary<PropertyName, Property>()) { }

        public PropertyDictionary(IDictionary<PropertyName, Property> dictionary)
            : base(dictionary) { }

        public override bool Equals(object obj)
        {
            // Only another PropertyDictionary can be equal; other IPropertyDictionary
            // implementations with the same entries are not.
            return ReferenceEquals(this, obj) || obj is PropertyDictionary other && Equals(other);
        }

        private bool Equals(PropertyDictionary other)
        {
            // Keys are unique, so equal counts plus no pair of this dictionary missing from the
            // other means the same entries. Each pair compares both its key and its value with
            // Equals.
            return Count == other.Count && !((IEnumerable<KeyValuePair<PropertyName, Property>>)this).Except((IEnumerable<KeyValuePair<PropertyName, Property>>)other).Any();
        }

        public override int GetHashCode()
        {
            return this.UnorderedHashCode();
        }
    }
}

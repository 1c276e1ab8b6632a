/*
 * A property whose value is a nested dictionary of named properties, compared by its entries;
 * hashing it is not supported.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Model.Properties
{
    public sealed class PropertyBag : Property
    {
        public PropertyBag(IPropertyDictionary properties)
        {
            Properties = properties;
        }

        public IPropertyDictionary Properties { get; }

        // Both bags must have the same count, every key of this bag must be present in the other,
        // and each corresponding property must compare as equal.
        private bool Equals(PropertyBag other)
        {
            if (Properties.Count != other.Properties.Count)
            {
                return false;
            }
            // The counts already match, so finding every key of this bag in the other with an
            // equal value means both hold the same entries.
            foreach (var (p1Key, p1Val) in Properties)
            {
                if (!other.Properties.TryGetValue(p1Key, out var p2Val) || !p1Val.Equals(p2Val))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Only another PropertyBag can be equal; null or any other type yields false.
            return obj is PropertyBag propertyBag && Equals(propertyBag);
        }

        public override int GetHashCode()
        {
            // This always throws, so a bag cannot serve as a key in hashed collections even though
            // Equals compares by content.
            throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe(
                "Could not compute hash for property bag"));
        }
    }
}

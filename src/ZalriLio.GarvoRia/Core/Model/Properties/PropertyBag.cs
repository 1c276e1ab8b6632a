/*
 * Wraps a property dictionary as a single property, with value equality over its entries
 * regardless of order.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model.Properties
{
    public sealed class PropertyBag : Api.Model.Properties.Property
    {
        public PropertyBag(IPropertyDictionary properties)
        {
            Properties = properties;
        }

        public IPropertyDictionary Properties { get; }

        private bool Equals(PropertyBag other)
        {
            // Keys are unique and the counts are equal here, so finding every key of this bag in
            // the other with an equal value proves that both hold the same entries.
            if (Properties.Count != other.Properties.Count)
            {
                return false;
            }

            foreach (var (k, v) in Properties)
            {
                var x = other.Properties.TryGetValue(k, out var value);

                if (!x || !v.Equals(value))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not PropertyBag prop) return false;
            return Equals(prop);
        }

        public override int GetHashCode()
        {
            // Always throws, so a bag cannot be hashed, either on its own or inside a hashed
            // array.
            throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Could not compute hash for property bag"));
        }
    }
}

/*
 * Wraps an ordered list of properties as a single property that compares element by element.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Core.Model.Properties
{
    public sealed class PropertyArray : Api.Model.Properties.Property
    {
        public PropertyArray(IReadOnlyList<Api.Model.Properties.Property> array)
        {
            Array = array;
        }

        public IReadOnlyList<Api.Model.Properties.Property> Array { get; }

        private bool Equals(PropertyArray other)
        {
            // Each element's own Equals override applies, so nested arrays and bags compare by
            // value.
            return Array.SequenceEqual(other.Array);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not PropertyArray other) return false;

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Each element's hash is folded in order, starting from 0. An empty array hashes to 0,
            // and a contained PropertyBag makes this throw.
            var hash = 0;
            foreach (var prop in Array)
            {
                hash = System.HashCode.Combine(hash, prop);
            }
            return hash;
        }
    }
}

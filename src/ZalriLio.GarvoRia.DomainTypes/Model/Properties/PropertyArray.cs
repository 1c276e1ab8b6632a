/*
 * A property holding an ordered list of other properties; it equals another array when the items
 * are equal pairwise in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Properties;

public sealed class PropertyArray : Property
{
    public PropertyArray(IReadOnlyList<Property> array)
    {
        Array = array;
    }

    public IReadOnlyList<Property> Array { get; }

    private bool Equals(PropertyArray other) => this.Array.SequenceEqual(other.Array);

    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || obj is PropertyArray other && Equals(other);

    /// <summary>
    /// Folds each item's hash into the running value in order, so reordering changes the hash; an
    /// empty array hashes to 0.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = 0;
        foreach (var property in Array)
        {
            hash = HashCode.Combine(hash, property);
        }

        return hash;
    }
}

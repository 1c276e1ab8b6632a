/*
 * Wraps a list of database objects as a Property with value equality. Two instances are equal when
 * their lists hold equal elements in the same order. The hash folds in each element in that order,
 * so lists that compare equal also hash equally.
 */
using System;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Model.Properties;

public sealed class DatabaseObjectListProperty : Property
{
    public IDatabaseObjectList Objects { get; }

    public DatabaseObjectListProperty(IDatabaseObjectList collection)
    {
        Objects = collection;
    }

    /// <summary>
    /// SequenceEqual compares the elements pairwise with their own Equals, so the same objects in a
    /// different order are not equal.
    /// </summary>
    private bool Equals(DatabaseObjectListProperty other) => Objects.SequenceEqual(other.Objects);

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
            return true;
        return obj is DatabaseObjectListProperty other && Equals(other);
    }

    public override int GetHashCode()
    {
        // HashCode is a struct, so each step must return the updated copy to carry it forward. An
        // empty list yields the hash of a fresh HashCode.
        return Objects.Aggregate(new HashCode(), (hash, next) =>
        {
            hash.Add(next);
            return hash;
        }).ToHashCode();
    }
}

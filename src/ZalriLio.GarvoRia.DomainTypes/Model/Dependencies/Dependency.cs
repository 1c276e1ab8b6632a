/*
 * A value pairing a dependency kind with the object it consumes. Two instances are equal when both
 * the kind and the consumed reference are equal, and the hash combines the same two values so it
 * agrees with equality.
 */
using System;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

public sealed class Dependency
{
    public Dependency(DependencyType dependencyType, ObjectReference consumes) 
    {
        DependencyType = dependencyType;
        Consumes = consumes;
    }

    public DependencyType DependencyType { get; }

    public ObjectReference Consumes { get; }

    public override bool Equals(object? obj)
        => ReferenceEquals(this,obj) || (obj is Dependency other && Equals(other));

    private bool Equals(Dependency other)
        => DependencyType == other.DependencyType
            && Consumes.Equals(other.Consumes);

    public override int GetHashCode() => HashCode.Combine(DependencyType, Consumes);
}

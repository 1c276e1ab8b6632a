/*
 * A named object type that orders by an ordinal comparison of its type string.
 */
using System;

namespace ZalriLio.GarvoRia.DomainTypes.Model;

public record ObjectType(string Type) : IComparable<ObjectType>
{
    public int CompareTo(ObjectType? other) => string.Compare(Type, other?.Type, StringComparison.Ordinal);
    
    public override string ToString() => Type;
}

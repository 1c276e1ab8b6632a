/*
 * Wraps a type string with record equality and ordinal ordering, where a null other sorts first.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    using System;

    public record ObjectType(string Type) : IComparable<ObjectType>
    {
        public int CompareTo(ObjectType other) => string.Compare(Type, other?.Type, StringComparison.Ordinal);
        public override string ToString() => Type;
    }
}

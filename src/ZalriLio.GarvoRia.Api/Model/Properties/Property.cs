/*
 * Holds an abstract property root, a property name that converts implicitly from plain strings,
 * and a string-valued property with ordinal value equality; an extension method turns a string
 * into that property.
 */
namespace ZalriLio.GarvoRia.Api.Model.Properties
{
    using System;

    public abstract class Property
    {
        // Root type for all property types
    }
   
    public static class PropertyExtensions
    {
        public static StringProperty AsProperty(this string val) => new(val);
    }

    public record PropertyName(string Name)
    {
        /// <summary>
        /// Lets a string literal be used wherever a PropertyName is expected, such as the
        /// DatabaseObject indexer.
        /// </summary>
        public static implicit operator PropertyName(string name) => new(name);

        public override string ToString() => Name;
    }

    public sealed class StringProperty : Property
    {
        public StringProperty(string s)
        {
            String = s;
        }

        public string String { get; }

        /// <summary>
        /// Uses ordinal comparison, so values that differ only in case are unequal; the hash uses
        /// the same ordinal rule to stay consistent with equality.
        /// </summary>
        private bool Equals(StringProperty other)
        {
            return String.Equals(other.String, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is StringProperty other && Equals(other);

        public override int GetHashCode()
        {
            return String.GetHashCode(StringComparison.Ordinal);
        }

        public override string ToString() => String;
    }
}

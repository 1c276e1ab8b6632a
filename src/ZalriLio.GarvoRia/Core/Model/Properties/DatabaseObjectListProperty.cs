/*
 * Wraps a list of database objects as a property, with value equality over the list's elements in
 * order.
 */
using System;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model.Properties
{
    public sealed class DatabaseObjectListProperty : Api.Model.Properties.Property
    {
        public DatabaseObjectListProperty(IDatabaseObjectList collection)
        {
            Objects = collection;
        }

        public IDatabaseObjectList Objects { get; }

        private bool Equals(DatabaseObjectListProperty other)
        {
            // Order matters: the same objects in a different order are unequal.
            return Objects.SequenceEqual(other.Objects);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not DatabaseObjectListProperty prop) return false;
            return Equals(prop);
        }

        public override int GetHashCode()
        {
            // Adds each object to one HashCode in order, which matches the ordered comparison in
            // Equals.
            return Objects.Aggregate(new HashCode(), (hash, next) => { hash.Add(next); return hash; }).ToHashCode();
        }
    }
}

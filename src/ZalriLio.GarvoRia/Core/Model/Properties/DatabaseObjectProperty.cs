/*
 * Wraps a single database object as a property, delegating equality and hashing to that object.
 */
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model.Properties
{
    public sealed class DatabaseObjectProperty : Api.Model.Properties.Property
    {
        public DatabaseObjectProperty(DatabaseObject databaseObject)
        {
            DatabaseObject = databaseObject;
        }

        public DatabaseObject DatabaseObject { get; }

        private bool Equals(DatabaseObjectProperty other)
        {
            // Only the wrapped objects are compared; if this wrapper's DatabaseObject is null, the
            // call throws instead of comparing.
            return DatabaseObject.Equals(other.DatabaseObject);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not DatabaseObjectProperty prop) return false;

            return Equals(prop);
        }

        public override int GetHashCode()
        {
            return DatabaseObject.GetHashCode();
        }
    }
}

/*
 * Wraps a single DatabaseObject as a Property whose equality and hash defer to that object's own
 * Equals and GetHashCode, so two wrappers are equal exactly when their objects are.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Model.Properties;

public sealed class DatabaseObjectProperty : Property
{
    public DatabaseObject DatabaseObject { get; }

    public DatabaseObjectProperty(DatabaseObject databaseObject)
    {
        DatabaseObject = databaseObject;
    }

    private bool Equals(DatabaseObjectProperty other) => DatabaseObject.Equals(other.DatabaseObject);

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
            return true;
        return obj is DatabaseObjectProperty other && Equals(other);
    }

    public override int GetHashCode() => DatabaseObject.GetHashCode();
}

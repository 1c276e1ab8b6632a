namespace ZalriLio.GarvoRia.Postgres.Model;

/// <summary>
/// Whether a structural model property identifies its object.
/// </summary>
public enum IsKey
{
    Not,
    AsKey
}

/// <summary>
/// Marks a model wrapper property as part of the object's structure; a marker only.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class StructuralAttribute(IsKey isKey) : Attribute
{
    public IsKey IsKey { get; } = isKey;
}

namespace ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

/// <summary>
/// Dependency equality includes this kind, so new kinds make otherwise equal dependencies distinct.
/// </summary>
public enum DependencyType
{
    /// <summary>
    /// Something must exist for other dependent things to work
    /// </summary>
    RequiresToBeCreatedBeforehand,

    /// <summary>
    /// The dependent object is bound to the schema of the object it depends on, so it must be
    /// rebuilt when that object is rebuilt
    /// </summary>
    SchemaBinding,
}

using System.Linq;

namespace ZalriLio.GarvoRia.Api;

/// <summary>
///     Schema mapping options, specify how to map items from the source into the target.
/// </summary>
public record SchemaMappings((string SourceSchema, string TargetSchema)[] Mappings)
{
    /// <summary>
    ///     Gets a list of source schemas to be mapped.
    /// </summary>
    public string[] SourceSchemas =>
        Mappings.Select(x => x.SourceSchema).ToArray();

    /// <summary>
    ///     Gets a list of target schemas mapped to.
    /// </summary>
    public string[] TargetSchemas =>
        Mappings.Select(x => x.TargetSchema).ToArray();

    /// <summary>
    ///     Returns a new SchemaMappings object with the source schemas renamed to the target schemas.
    ///     Can be used to check that the names of schemas to compare exist.
    /// </summary>
    public SchemaMappings AfterMappingsHaveBeenApplied =>
        new(Mappings.Select(x => (SourceSchema: x.TargetSchema, TargetSchema: x.TargetSchema)).ToArray());
}

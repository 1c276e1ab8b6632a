using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Output;

/// <summary>
/// Describe a difference between two objects, with a link to the object definitions.
/// </summary>
public record Difference(
    string DifferenceId,
    string DifferenceType,
    ObjectWithSql InSource,
    ObjectWithSql InTarget)
{
    /// <summary>
    /// Prefers the target object's type, schema and name, falling back to the source when the
    /// target is null.
    /// </summary>
    public override string ToString() =>
        $"{DifferenceType} {(InTarget ?? InSource).ObjectType} {(InTarget ?? InSource).Schema}.{(InTarget ?? InSource).Name}";
}

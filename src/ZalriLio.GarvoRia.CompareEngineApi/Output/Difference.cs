/*
 * Records one source-versus-target difference; ToString summarizes it from the target object, or
 * from the source when no target exists.
 */
#nullable enable

namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record Difference(string DifferenceId, string DifferenceType, ObjectWithSql? InSource, ObjectWithSql? InTarget)
{
    public override string ToString()
    {
        var obj = InTarget ?? InSource!;
        return $"{DifferenceType} {obj.ObjectType} {obj.Schema}.{obj.Name}";
    }
}

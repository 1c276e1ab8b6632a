/*
 * Positional record holding an object's type, name and schema strings.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record DiffSummaryObject(string ObjectType, string Name, string Schema)
{
}

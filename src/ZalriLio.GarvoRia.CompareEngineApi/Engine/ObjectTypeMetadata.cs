/*
 * Object type code with singular and plural display labels; IsSchema defaults to false.
 */
namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record ObjectTypeMetadata(string Code, string InSentenceCase, string InSentenceCasePlural, bool IsSchema = false)
{
}

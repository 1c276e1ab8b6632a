/*
 * Pairs an object's type, name and schema with its SQL definition.
 */
#nullable enable
namespace ZalriLio.GarvoRia.CompareEngineApi.Output;

public record ObjectWithSql(string ObjectType, string Name, string Schema, string Definition);

/*
 * Carries one database object's type, name, schema and definition as plain strings.
 */
namespace ZalriLio.GarvoRia.Api.Output;

public record ObjectWithSql(string ObjectType, string Name, string Schema, string Definition);

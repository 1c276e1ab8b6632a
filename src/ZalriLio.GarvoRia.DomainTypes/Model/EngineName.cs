/*
 * Wraps one string as an engine name, compared by value.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Model;

public record EngineName(string JdbcString);

/*
 * Wraps a single string, JdbcString, with record value equality.
 */
namespace ZalriLio.GarvoRia.Api.Model;

public record EngineName(string JdbcString);

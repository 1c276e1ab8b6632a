/*
 * Record pairing a byte percentage with a message; reporters rewrite it using with-expressions.
 */
namespace ZalriLio.GarvoRia.Reporting;

public record PercentComplete(byte Percent, string Message);

/*
 * Lets a SensitiveString be logged by passing its UnsafeValue text directly to the logger.
 */
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Reporting;

public static class RgcLoggerExtensions
{
    public static void LogSupportInfoForRgDevelopers(this IRgcLogger logger, SensitiveString message) => logger.LogSupportInfoForRg(message.UnsafeValue);
}

/*
 * Logs the unredacted form of a sensitive message for support use.
 */
namespace ZalriLio.GarvoRia.Api
{
    public static class RgcLoggerExtensions
    {
        public static void LogSupportInfoForRgDevelopers(this IRgcLogger logger, SensitiveString message)
        {
            logger.LogSupportInfoForRg(message.UnsafeValue);
        }
    }
}

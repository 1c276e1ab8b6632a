/*
 * Sink for support-information messages; NullLogger implements it by discarding them.
 */
namespace ZalriLio.GarvoRia.Reporting;

public interface IRgcLogger
{
    void LogSupportInfoForRg(string message);
}

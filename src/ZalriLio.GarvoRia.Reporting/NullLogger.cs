namespace ZalriLio.GarvoRia.Reporting;

/// <summary>
/// Logger that discards every message, for callers that need no logging.
/// </summary>
public class NullLogger : IRgcLogger
{
    public void LogSupportInfoForRg(string message)
    {
        // empty, doesn't need to do anything
    }
}

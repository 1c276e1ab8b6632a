/*
 * Does nothing with progress reports, for callers that need no progress output.
 */
namespace ZalriLio.GarvoRia.Api
{
    public class NullProgressReporter : IRgcProgressReporter
    {
        public void Report(PercentComplete value)
        {
        }
    }
}

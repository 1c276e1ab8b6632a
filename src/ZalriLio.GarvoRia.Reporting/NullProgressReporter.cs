/*
 * Progress sink whose Report ignores every PercentComplete it receives.
 */
namespace ZalriLio.GarvoRia.Reporting;

public class NullProgressReporter : IRgcProgressReporter
{
    public void Report(PercentComplete value)
    {
    }
}

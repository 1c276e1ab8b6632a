namespace ZalriLio.GarvoRia.Reporting;

/// <summary>
/// Progress sink for PercentComplete reports; RgcProgressReporterExtensions wrap it.
/// </summary>
public interface IRgcProgressReporter : IProgress<PercentComplete>
{
}

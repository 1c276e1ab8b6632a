using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli;

/// <summary>
/// Hands out the outputter, logger and progress reporter for the output format in force.
/// </summary>
public interface ILoggerFactory
{
    IGarvoRiaOutputter GetOutputter();
    IRgcLogger? GetLogger();
    IRgcProgressReporter GetProgress();
}

public enum OutputFormat
{
    Human,
    Json
}

/*
 * Builds outputters, loggers and progress reporters for whichever output format and debug setting
 * are current when each getter is called. The CLI middleware sets both properties after parsing,
 * so objects created before that keep the Human, no-debug defaults.
 */
using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli;

public class MutableLoggerFactory(Action<string> writeToStdOut, Action<string> writeToStdErr) : ILoggerFactory
{
    public OutputFormat OutputFormat { get; set; } = OutputFormat.Human;

    public bool IncludeDebugLogging { get; set; }

    public IGarvoRiaOutputter GetOutputter() => OutputFormat switch
    {
        OutputFormat.Human => new RgcDefaultLogger(writeToStdOut, writeToStdErr),
        OutputFormat.Json => new RgcJsonLogger(writeToStdOut, writeToStdErr),
        _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"unhandled OutputFormat value {OutputFormat}")),
    };

    public IRgcLogger? GetLogger() => OutputFormat switch
    {
        _ when !IncludeDebugLogging => new NullLogger(),
        OutputFormat.Human => new RgcDefaultLogger(writeToStdOut, writeToStdErr),
        OutputFormat.Json => new RgcJsonLogger(writeToStdOut, writeToStdErr),
        _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"unhandled OutputFormat value {OutputFormat}")),
    };

    public IRgcProgressReporter GetProgress() => OutputFormat switch
    {
        OutputFormat.Human => new RgcDefaultLogger(writeToStdOut, writeToStdErr),
        OutputFormat.Json => new RgcJsonLogger(writeToStdOut, writeToStdErr),
        _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"unhandled OutputFormat value {OutputFormat}")),
    };
}

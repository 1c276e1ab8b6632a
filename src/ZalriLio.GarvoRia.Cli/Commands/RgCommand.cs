using System.CommandLine;
using System.Text.Json;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.EngineBuilder;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli.Commands;

/// <summary>
/// Base of every garvoria command: gives its handler the engine builder and the loggers, and
/// reports each run (or its failure) as a usage event named after the command.
/// </summary>
public abstract class RgCommand : Command
{
    public record Dependencies(
        IEngineBuilder EngineBuilder,
        ILoggerFactory LoggerFactory,
        Func<IRgcLogger, IRgcTelemetryClient> TelemetryClientBuilder,
        Func<string> ReadFromStdIn);

    private readonly Dependencies dependencies;

    protected RgCommand(Dependencies dependencies, string name, string description) : base(name, description)
    {
        this.dependencies = dependencies;
    }

    protected ILoggerFactory LoggerFactory => dependencies.LoggerFactory;

    protected IEngineBuilder EngineBuilder => dependencies.EngineBuilder;

    /// <summary>
    /// Set by the handler once it knows the engine, so the usage event can name it.
    /// </summary>
    protected EngineName? EngineNameForUsageReporting { get; set; }

    protected async Task WithUsageReporting(Func<Task<FurData>> handler)
    {
        await using var telemetry = dependencies.TelemetryClientBuilder(LoggerFactory.GetLogger());
        try
        {
            var furData = await handler();
            telemetry.TrackEvent(Name, FurSupport.CombineFurData(furData, EngineFurData()).Payload);
        }
        catch (Exception e)
        {
            telemetry.TrackExceptionWithEvent(Name, e, EngineFurData());
            throw;
        }
    }

    /// <summary>
    /// The selected difference ids: read from stdin as { "objects": [...] } when asked, else the
    /// ones given on the command line.
    /// </summary>
    protected string[] GetObjects(bool objectsViaStdin, string[] objects)
    {
        if (!objectsViaStdin)
            return objects ?? [];
        using var json = JsonDocument.Parse(dependencies.ReadFromStdIn());
        return json.RootElement.GetProperty("objects").EnumerateArray().Select(x => x.GetString()!).ToArray();
    }

    /// <summary>
    /// The login for a live database: read from stdin as { "username": ..., "password": ... } when
    /// asked, else the --username and --password values.
    /// </summary>
    protected (string username, string password) GetCredentials(bool credentialsViaStdin, string username, string password)
    {
        if (!credentialsViaStdin)
            return (username, password);
        using var json = JsonDocument.Parse(dependencies.ReadFromStdIn());
        return (json.RootElement.GetProperty("username").GetString()!, json.RootElement.GetProperty("password").GetString()!);
    }

    private FurData EngineFurData() =>
        new(new Dictionary<string, string> { { "engine", EngineNameForUsageReporting?.JdbcString ?? "none" } });
}

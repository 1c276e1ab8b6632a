/*
 * Entry point that captures the real console streams, silences the global Console, and hands the
 * captured delegates to GarvoRiaCli through InnerMain, which also accepts a substitute stdin
 * reader, adapter factory and feature flags.
 */
using System.CommandLine.Builder;
using System.CommandLine.Parsing;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Cli;
using ZalriLio.GarvoRia.Cli.AppInsights;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.EngineBuilder;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        // These delegates bind to the current writer and reader objects, so they keep using the
        // real streams after the Set calls below swap in null ones; other code calling Console
        // directly writes nowhere.
        Action<string> stdout = Console.Out.Write;
        Action<string> stderr = Console.Error.Write;
        Func<string> stdin = Console.In.ReadToEnd;
        Console.SetOut(TextWriter.Null);
        Console.SetError(TextWriter.Null);
        Console.SetIn(TextReader.Null);
        return await InnerMain(args, stdout, stderr, FromLogger, stdin);
    }

    public static async Task<int> InnerMain(
        string[] args,
        Action<string> writeToStdOut,
        Action<string> writeToStdErr,
        Func<IRgcLogger?, IRgcTelemetryClient> telemetryClientBuilder,
        Func<string>? readFromStdIn = null,
        IDatabaseAdapterFactory? databaseAdapterFactory = null,
        IRgcFeatureFlags? featureFlags = null)
    {
        // The using declaration disposes the engine builder once Run has completed.
        using var engineBuilder = new EngineBuilder.EngineBuilder(featureFlags ?? new RgcFeatureFlags(), databaseAdapterFactory);
        // Without a stdin reader, reading stdin yields an empty string.
        var cli = new GarvoRiaCli(engineBuilder, writeToStdOut, writeToStdErr, readFromStdIn ?? (() => ""), telemetryClientBuilder);
        return await cli.Run(args);
    }

    public static IRgcTelemetryClient FromLogger(IRgcLogger? logger) =>
        new LoggingTelemetryClient(logger,
            new RgcTelemetryClient(TelemetryClientFactory.CreateClient(new FeatureUsageIdReader(logger))));
}

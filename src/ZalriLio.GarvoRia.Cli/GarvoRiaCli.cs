/*
 * Builds the garvoria command tree, runs it against the given arguments and returns the process
 * exit code. Each subcommand gets the same Dependencies object, which holds the engine builder, a
 * shared logger factory, the telemetry builder and the stdin reader. The parser pipeline adds
 * help, version, cancellation, output-format, debug-logging, parse-error, EULA and exception
 * handling. All console traffic, including the library's own help and error text, goes through the
 * injected stdout and stderr delegates and never directly to System.Console.
 */
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using System.CommandLine.IO;
using System.CommandLine.NamingConventionBinder;
using System.CommandLine.Parsing;
using ZalriLio.GarvoRia.Cli.Commands;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;
using ZalriLio.GarvoRia.EngineBuilder;

namespace ZalriLio.GarvoRia.Cli;

public class GarvoRiaCli
{
    private readonly IEngineBuilder engineBuilder;
    /// <summary>
    /// Run passes these two delegates to both the logger factory and CustomConsole, so command
    /// output and parser output end up in the same sinks.
    /// </summary>
    private readonly Action<string> writeToStdOut;
    private readonly Action<string> writeToStdErr;
    private readonly Func<string> readFromStdIn;
    private readonly Func<IRgcLogger, IRgcTelemetryClient> rgcTelemetryClientBuilder;

    public GarvoRiaCli(
        IEngineBuilder engineBuilder,
        Action<string> writeToStdOut,
        Action<string> writeToStdErr,
        Func<string> readFromStdIn,
        Func<IRgcLogger, IRgcTelemetryClient> rgcTelemetryClientBuilder)
    {
        this.engineBuilder = engineBuilder;
        this.writeToStdOut = writeToStdOut;
        this.writeToStdErr = writeToStdErr;
        this.readFromStdIn = readFromStdIn;
        this.rgcTelemetryClientBuilder = rgcTelemetryClientBuilder;
    }

    /// <summary>
    /// Adapts the two delegates to System.CommandLine's IConsole so help and parse messages from
    /// the library reach the same sinks as command output. It reports stdout and stderr as
    /// redirected and stdin as not redirected.
    /// </summary>
    private sealed class CustomConsole(Action<string> writeToStdOut, Action<string> writeToStdErr) : IConsole
    {
        private class InterceptingStreamWriter : TextWriter, IStandardStreamWriter
        {
            private readonly Action<string> onWrite;

            public InterceptingStreamWriter(Action<string> onWrite)
            {
                this.onWrite = onWrite;
                // Writes reach the delegate as strings and are never encoded here, so this value
                // is only what the Encoding property reports.
                Encoding = System.Text.Encoding.Unicode;
            }

            /// <summary>
            /// Null strings are dropped. Every other string, including an empty one, is forwarded
            /// unchanged.
            /// </summary>
            public override void Write(string value)
            {
                if (value != null)
                {
                    onWrite(value);
                }
            }

            /// <summary>
            /// Only whole-string writes are supported. Any single-character write throws an
            /// unhandled RgcException that includes the character.
            /// </summary>
            public override void Write(char value)
            {
                throw ZalriLio.GarvoRia.Error.RgcAssertions.UnhandledException(ZalriLio.GarvoRia.Error.SensitiveString.KnownSafe($"Unable to write char to custom console: {value}"));
            }

            public override System.Text.Encoding Encoding { get; }
        }

        public IStandardStreamWriter Error { get; } = new InterceptingStreamWriter(writeToStdErr);

        public IStandardStreamWriter Out { get; } = new InterceptingStreamWriter(writeToStdOut);

        public bool IsOutputRedirected => true;

        public bool IsErrorRedirected => true;

        public bool IsInputRedirected => false;
    }

    public async Task<int> Run(string[] args)
    {
        // This one factory instance is passed to the commands' dependencies, the output-format,
        // debug-logging and parse-error middleware, and the exception handler.
        var loggerFactory = new MutableLoggerFactory(writeToStdOut, writeToStdErr);
        var dependencies = new RgCommand.Dependencies(engineBuilder, loggerFactory, rgcTelemetryClientBuilder, readFromStdIn);
        var root = new RootCommand("");
        root.Add(new VersionCommand(dependencies));
        root.Add(new ModelDefaultCommand(dependencies));
        root.Add(new ModelLiveCommand(dependencies));
        root.Add(new ModelFolderCommand(dependencies));
        root.Add(new CompareCommand(dependencies));
        root.Add(new GenerateScriptCommand(dependencies));
        root.Add(new GenerateFolderCommand(dependencies));
        root.Add(new GeneratePatchCommand(dependencies));
        root.Add(new ApplyPatchCommand(dependencies));
        root.Add(new RunScriptCommand(dependencies));
        root.Add(new ListEnginesCommand(dependencies));
        root.Add(new GetMetadataCommand(dependencies));
        // The root is built with an empty description, and its name is set to the executable name
        // used in help and usage text.
        root.Name = "garvoria";
        // Middleware runs in the order it is registered. Invocation uses CustomConsole, so nothing
        // the parser prints bypasses the injected delegates.
        return await new CommandLineBuilder(root)
            .UseVersionOption()
            .UseHelp()
            .UseEnvironmentVariableDirective()
            .CancelOnProcessTermination()
            .UseOutputFormatOptions(loggerFactory)
            .UseDebugLoggingOption(loggerFactory)
            .UseCustomParseErrorReporting(loggerFactory, rgcTelemetryClientBuilder)
            .UseExceptionHandler((exception, context) =>
            {
                // Any exception that escapes a command is printed through whichever outputter the
                // factory holds at that moment.
                loggerFactory.GetOutputter().OutputTerminatingError(exception);
                // Exit code 3 marks a terminating error caught by this handler.
                context.ExitCode = 3;
            })
            .UseEulaAgree()
            .UseDebugCommandLinesFlag()
            .Build()
            .InvokeAsync(args, new CustomConsole(writeToStdOut, writeToStdErr));
    }
}

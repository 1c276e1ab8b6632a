/*
 * Registers the CLI's global options and the middleware that acts on them before any command runs.
 * The output-format and debug middleware copy parsed values into a shared MutableLoggerFactory.
 * The parse-error middleware later asks an ILoggerFactory for an outputter and a logger, so
 * --output and --debug only shape error output if their middleware is added ahead of it. When
 * parsing failed, the error middleware reports each error to telemetry and to the outputter, sets
 * exit code 4 and stops the pipeline.
 */
using System.CommandLine;
using System.CommandLine.Builder;
using ZalriLio.GarvoRia.Cli.AppInsights;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli;

public static class CommandLineBuilderExtensions
{
    public static CommandLineBuilder UseEulaAgree(this CommandLineBuilder builder)
    {
        // Added as a global option, so this required flag is demanded on every subcommand, and
        // leaving it out is a parse error.
        builder.Command.AddGlobalOption(CommonOptions.EulaOption);
        return builder;
    }

    public static CommandLineBuilder UseOutputFormatOptions(this CommandLineBuilder builder, MutableLoggerFactory loggerFactory)
    {
        builder.Command.AddGlobalOption(CommonOptions.OutputFormatOption);
        return builder.AddMiddleware((context, next) =>
        {
            // With parse errors the option's typed value can't be relied on, so any raw token
            // equal to "json" (case-sensitive) picks JSON; for example "-o json --bogus" still
            // reports its error as JSON.
            if (context.ParseResult.Errors.Any())
            {
                loggerFactory.OutputFormat = context.ParseResult.Tokens.Any(t => t.Value == "json") ? OutputFormat.Json : OutputFormat.Human;
            }
            else
            {
                // Here the value is compared ignoring case; a missing option or any other value
                // falls back to Human.
                loggerFactory.OutputFormat = context.ParseResult.FindResultFor(CommonOptions.OutputFormatOption)?.GetValueOrDefault<string>()?.Equals("json", StringComparison.InvariantCultureIgnoreCase) == true ? OutputFormat.Json : OutputFormat.Human;
            }

            return next(context);
        });
    }

    public static CommandLineBuilder UseDebugLoggingOption(this CommandLineBuilder builder, MutableLoggerFactory loggerFactory)
    {
        builder.Command.AddGlobalOption(CommonOptions.DebugOption);
        return builder.AddMiddleware((context, next) =>
        {
            loggerFactory.IncludeDebugLogging = context.ParseResult
                .FindResultFor(CommonOptions.DebugOption)?.GetValueOrDefault<bool>() ?? false;
            return next(context);
        });
    }

    public static CommandLineBuilder UseCustomParseErrorReporting(this CommandLineBuilder builder, ILoggerFactory loggerFactory, Func<IRgcLogger?, IRgcTelemetryClient> telemetryClientBuilder)
    {
        builder.AddMiddleware(async (context, next) =>
        {
            if (context.ParseResult.Errors.Any())
            {
                var outputter = loggerFactory.GetOutputter();
                var logger = loggerFactory.GetLogger();
                await using var telemetry = telemetryClientBuilder(logger);

                // Each parse error is tracked as its own BadCliArguments exception, and the await
                // using above disposes the client when this block ends.
                foreach (var cliError in context.ParseResult.Errors.Select(x => new RgcException(ErrorCode.BadCliArguments, SensitiveString.Unsafe(x.Message))))
                {
                    telemetry.TrackExceptionWithEvent("cli-parse", cliError, FurData.None);
                }

                outputter.OutputCliParseErrors(context.ParseResult.Errors.Select(x => SensitiveString.Unsafe(x.Message)).ToArray());
                // Because next is not called here, no command handler runs after a parse error.
                context.ExitCode = 4;
            }
            else
            {
                await next(context);
            }

        });
        return builder;
    }

    public static CommandLineBuilder UseDebugCommandLinesFlag(this CommandLineBuilder builder) => builder;
}

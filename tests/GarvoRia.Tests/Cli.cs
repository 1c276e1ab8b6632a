/*
 * Runs the program's own InnerMain for tests: Run and RunWithStdin go through RunWith, which
 * appends --IAgreeToTheEula and gathers stdout and stderr into strings. Ok and OkWith also assert
 * exit code 0, quoting stderr on failure, and return stdout.
 */
using System.Text;
using ZalriLio.GarvoRia.Cli;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace GarvoRia.Tests;

/// <summary>
/// Runs the program from its own start with captured output, as a user would (EULA agreed).
/// </summary>
internal static class Cli
{
    /// <summary>
    /// A static constructor runs before the first member is used, so the variable is already set
    /// when any run starts.
    /// </summary>
    static Cli() => Environment.SetEnvironmentVariable("ZALRILIO_DISABLE_TELEMETRY", "1");

    public record Result(int ExitCode, string Out, string Err);

    public static Result Run(params string[] args) => RunWithStdin(null, args);

    public static Result RunWithStdin(string? stdin, params string[] args) => RunWith(stdin, null, args);

    public static Result RunWith(string? stdin, IDatabaseAdapterFactory? databaseAdapterFactory, params string[] args)
    {
        var stdout = new StringBuilder();
        var stderr = new StringBuilder();
        // A null stdin passes null to InnerMain rather than a reader of an empty string; GetResult
        // blocks until the run ends.
        var exitCode = Program.InnerMain(args.Append("--IAgreeToTheEula").ToArray(),
            s => { lock (stdout) stdout.Append(s); }, s => { lock (stderr) stderr.Append(s); },
            Program.FromLogger, stdin == null ? null : () => stdin, databaseAdapterFactory).GetAwaiter().GetResult();
        return new Result(exitCode, stdout.ToString(), stderr.ToString());
    }

    public static string Ok(params string[] args) => OkWith(null, args);

    public static string OkWith(IDatabaseAdapterFactory? databaseAdapterFactory, params string[] args)
    {
        var result = RunWith(null, databaseAdapterFactory, args);
        Xunit.Assert.True(result.ExitCode == 0, $"exit {result.ExitCode}: {result.Err}");
        return result.Out;
    }

    public static string TempFile(string contents, string extension = ".json")
    {
        // Each call makes its own new temp folder, so two files with the same extension never
        // overwrite each other.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "file" + extension);
        File.WriteAllText(path, contents);
        return path;
    }

    public static string TempFolder() => Directory.CreateTempSubdirectory().FullName;
}

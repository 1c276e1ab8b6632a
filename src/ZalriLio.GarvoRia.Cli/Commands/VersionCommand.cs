using System.CommandLine.NamingConventionBinder;
using System.Reflection;
using ZalriLio.GarvoRia.CompareEngineApi;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Cli.Commands;

/// <summary>
/// Prints the program's version, product name and copyright, as its assembly records them.
/// </summary>
public class VersionCommand : RgCommand
{
    public VersionCommand(Dependencies dependencies) : base(dependencies, "version",
        "Prints the version information of this program")
    {
        Handler = CommandHandler.Create((Func<Task>) VersionHandler);
    }

    private async Task VersionHandler() =>
        await WithUsageReporting(() =>
        {
            LoggerFactory.GetOutputter().OutputVersion(GetVersionInformation());
            return Task.FromResult(FurData.None);
        });

    internal static VersionInformation GetVersionInformation()
    {
        // typeof(VersionCommand) pins this to the CLI assembly, not the entry assembly, so a host
        // that calls InnerMain still reports this assembly's version.
        var assembly = typeof(VersionCommand).Assembly;
        var versionNumber = assembly.GetName().Version?.ToString() ?? "0.0.0.0";
        var productName = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? "garvoria";
        var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? "";
        return new VersionInformation($"{productName} {versionNumber}\n{copyright}\n", versionNumber, productName, copyright);
    }
}

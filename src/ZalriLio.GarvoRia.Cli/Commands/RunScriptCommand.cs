/*
 * Defines the run-script command. Inside usage reporting, it checks that the script file exists,
 * picks the engine from the JDBC URL and resolves the credentials. It then has the engine run the
 * file's text against the database. The fur data the engine returns becomes the payload of the
 * usage event.
 */
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli.Commands;

/// <summary>
/// Runs a SQL script file against the live database the JDBC URL names.
/// </summary>
public class RunScriptCommand : RgCommand
{
    public RunScriptCommand(Dependencies dependencies) : base(dependencies, "run-script",
        "Runs a SQL script against a live database")
    {
        AddArgument(new Argument<string>("jdbcUrl", "The JDBC URL of the database to run the script against"));
        AddArgument(new Argument<string>("scriptFile", "Path to the SQL script to run"));
        AddOption(CommonOptions.Username);
        AddOption(CommonOptions.Password);
        AddOption(CommonOptions.CredentialsViaStdin);
        AddOption(CommonOptions.Option);
        Handler = CommandHandler.Create((Func<string, string, string, string, bool, string[], Task>) RunScriptHandler);
    }

    private async Task RunScriptHandler(string jdbcUrl, string scriptFile, string username, string password,
        bool credentialsViaStdin, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var progress = LoggerFactory.GetProgress();

            // This check comes before the engine is identified. A missing file therefore fails
            // while EngineNameForUsageReporting is still unset, and the failure is reported with
            // engine "none".
            var scriptPath = new FilePath(scriptFile).AssertExists();
            var engine = EngineIdentification.FromJdbcUrl(jdbcUrl);
            EngineNameForUsageReporting = engine;
            var (user, pass) = GetCredentials(credentialsViaStdin, username, password);
            var compareEngine = EngineBuilder.Build(logger, engine);
            // The script is named by its file name alone, so scripts/deploy.sql gives deploy.sql,
            // and the whole file is read into memory.
            var script = new ScriptFile(Path.GetFileName(scriptPath.Value), await File.ReadAllTextAsync(scriptPath.Value));
            // The engine's progress fills 0–95 percent, and the command reports 100 once the run
            // returns.
            var furData = await compareEngine.RunScript(new ConnectionInfo(jdbcUrl, user, pass), script,
                CommonOptions.ParseGenericOptions(option), progress.Partition(0, 95));

            progress.Report(new PercentComplete(100, "Script complete"));
            return furData;
        });
    }
}

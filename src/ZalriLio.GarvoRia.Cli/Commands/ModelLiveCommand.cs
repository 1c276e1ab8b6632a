/*
 * Defines the model-live command. Inside usage reporting, its handler picks the engine from the
 * JDBC URL and resolves the credentials from the options or from stdin. It then has that engine
 * read the live database and writes the serialized model to the outputter. The fur data the engine
 * returns becomes the payload of the usage event.
 */
using System.CommandLine;
using System.CommandLine.NamingConventionBinder;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli.Commands;

/// <summary>
/// Reads the live database the JDBC URL names and prints its model; the engine is the URL's
/// subprotocol.
/// </summary>
public class ModelLiveCommand : RgCommand
{
    public ModelLiveCommand(Dependencies dependencies) : base(dependencies, "model-live",
        "Generates a model by reading a live database")
    {
        AddArgument(new Argument<string>("jdbcUrl", "The JDBC URL of the database to model"));
        AddOption(CommonOptions.Username);
        AddOption(CommonOptions.Password);
        AddOption(CommonOptions.CredentialsViaStdin);
        AddOption(CommonOptions.Option);
        Handler = CommandHandler.Create((Func<string, string, string, bool, string[], Task>) ModelLiveHandler);
    }

    private async Task ModelLiveHandler(string jdbcUrl, string username, string password, bool credentialsViaStdin, string[] option)
    {
        await WithUsageReporting(async () =>
        {
            var logger = LoggerFactory.GetLogger();
            var outputter = LoggerFactory.GetOutputter();
            var progress = LoggerFactory.GetProgress();

            var engine = EngineIdentification.FromJdbcUrl(jdbcUrl);
            // This is set before the credentials are read and the engine runs, so an exception
            // from those steps is still reported with this engine's name.
            EngineNameForUsageReporting = engine;
            var (user, pass) = GetCredentials(credentialsViaStdin, username, password);
            var compareEngine = EngineBuilder.Build(logger, engine);
            // The engine's progress is held to the 0–90 percent band, which leaves room for the
            // output step this command reports at 95.
            var result = await compareEngine.ModelLive(new ConnectionInfo(jdbcUrl, user, pass),
                CommonOptions.ParseGenericOptions(option), progress.Partition(0, 90));

            progress.Report(new PercentComplete(95, "Model complete. Writing to output"));
            outputter.OutputSerializedModel(result.FileContents.Contents);
            return result.FurData;
        });
    }
}

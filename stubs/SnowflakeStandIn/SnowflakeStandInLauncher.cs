// Stands in for running garvoria against the Snowflake service: starts the real program
// (Program.InnerMain, as Program.Main does) with the SnowflakeStandInAdapterFactory, so Snowflake
// commands are run the usual way, e.g.
//   dotnet run --project stubs/SnowflakeStandIn -- model-live jdbc:snowflake://ACCOUNT.snowflakecomputing.com/?db=DB --username U --password P --IAgreeToTheEula
// The factory goes to every in-process engine, so this launcher is for jdbc:snowflake URLs only.
using ZalriLio.GarvoRia.Cli;

namespace ZalriLio.GarvoRia.SnowflakeStandIn;

public static class SnowflakeStandInLauncher
{
    public static async Task<int> Main(string[] args)
    {
        Action<string> stdout = Console.Out.Write;
        Action<string> stderr = Console.Error.Write;
        Func<string> stdin = Console.In.ReadToEnd;
        Console.SetOut(TextWriter.Null);
        Console.SetError(TextWriter.Null);
        Console.SetIn(TextReader.Null);
        using var databaseAdapterFactory = new SnowflakeStandInAdapterFactory();
        return await Program.InnerMain(args, stdout, stderr, Program.FromLogger, stdin, databaseAdapterFactory);
    }
}

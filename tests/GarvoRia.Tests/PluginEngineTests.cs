using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The plug-in engines, loaded by DynamicEngineLoader from sce/ and sco/ beside the program (the
/// stand-in plug-ins that .ci/test builds there).
/// </summary>
public class PluginEngineTests
{
    [Fact]
    public void PlugInsAreLoadedFromBesideTheProgramAndAMissingOneIsNamed()
    {
        Assert.Contains("\"SupportedVerbs\":[\"model-default\"]", Cli.Ok("get-metadata", "sqlserver", "--output", "json"));
        Assert.Equal("{\"database-engine\":\"oracle\",\"database-properties\":{},\"objects\":[]}", Cli.Ok("model-default", "oracle"));

        var folder = Path.Combine(Path.GetDirectoryName(typeof(ZalriLio.GarvoRia.Cli.Program).Assembly.Location)!, "sce");
        Directory.Move(folder, folder + ".moved");
        try
        {
            var missing = Cli.Run("get-metadata", "sqlserver");
            Assert.Equal(3, missing.ExitCode);
            Assert.Contains("Failed to load SqlCompareEngine plugin", missing.Err);
        }
        finally
        {
            Directory.Move(folder + ".moved", folder);
        }
    }
}

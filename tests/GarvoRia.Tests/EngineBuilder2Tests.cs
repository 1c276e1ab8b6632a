/*
 * Checks that the engine Build2 makes for sqlite gives the same default model and the same
 * generated script as the CLI commands, and that its comparison gives each table its difference
 * type. Text and Stream convert between the engine's stream-based API and the plain strings the
 * CLI prints, so results can be compared directly. The differences that Compare serializes are
 * passed back into GenerateScript, so the test also shows that the difference stream can be read
 * back as a script input.
 */
using System.Text;
using ZalriLio.GarvoRia.Cli;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Reporting;
using Xunit;
using static GarvoRia.Tests.SharedRulesTests;

namespace GarvoRia.Tests;

/// <summary>
/// EngineBuilder.Build2, the engine other programs use, against the CLI's results.
/// </summary>
public class EngineBuilder2Tests
{
    /// <summary>
    /// ToArray copies the whole buffer whatever the stream position, so the writer need not rewind
    /// before the text is read.
    /// </summary>
    static string Text(Action<Stream> write)
    {
        using var stream = new MemoryStream();
        write(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    static Stream Stream(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

    [Fact]
    public void Build2ModelsComparesAndScriptsAsTheCommandsDo()
    {
        // The four tables cover every difference type: "same" matches, "changed" is INTEGER here
        // and TEXT in the target, "added" is only here and "removed" only in the target.
        var source = Model(Table("same", ("id", "INTEGER")), Table("changed", ("id", "INTEGER")), Table("added", ("id", "INTEGER")));
        var target = Model(Table("same", ("id", "INTEGER")), Table("changed", ("id", "TEXT")), Table("removed", ("id", "INTEGER")));
        using var builder = new ZalriLio.GarvoRia.EngineBuilder.EngineBuilder(new RgcFeatureFlags());
        var engine = builder.Build2(new NullLogger(), new EngineName("sqlite"));

        Assert.Equal(Cli.Ok("model-default", "sqlite"), Text(engine.ModelDefault(GenericOptions.Default).SerializedModel.SerializeToStream));

        var comparison = engine.Compare(Stream(source), Stream(target), GenericOptions.Default, new NullProgressReporter());
        // Sorting makes the check independent of summary order, and InSource ?? InTarget takes the
        // name from whichever side holds the object.
        Assert.Equal(["Different changed", "Equal same", "OnlyInSource added", "OnlyInTarget removed"],
            comparison.Summary.Select(x => $"{x.DifferenceType} {(x.InSource ?? x.InTarget).Name}").Order());

        var differences = Text(comparison.SerializedDifferences.SerializeToStream);
        var script = engine.GenerateScript(Stream(differences), GenericDeploymentOptions.Default, false, Encoding.UTF8, new NullProgressReporter());
        // The CLI gets the same two models as temp files and prints JSON, whose Script property
        // must match the engine's script exactly.
        using var command = System.Text.Json.JsonDocument.Parse(Cli.Ok("generate-script", Cli.TempFile(source), Cli.TempFile(target), "--output", "json"));
        Assert.Equal(command.RootElement.GetProperty("Script").GetString(), script.Script);
    }
}

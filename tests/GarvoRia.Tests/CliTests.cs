/*
 * Source and Target differ in three of four tables: both have same, changed has an INTEGER id in
 * Source and a TEXT id in Target, added is only in Source and removed only in Target. Commands are
 * chained through temp files, with the output of one becoming the input of the next, and a compare
 * whose output has none of <<, >> or != counts as finding no differences.
 */
using System.Text.Json;
using Xunit;
using static GarvoRia.Tests.SharedRulesTests;

namespace GarvoRia.Tests;

/// <summary>
/// Each command from the program's start, on models the tests write (the SQLite engine's form).
/// </summary>
public class CliTests
{
    /// <summary>
    /// Model and Table come from SharedRulesTests through using static; these static fields write
    /// both files once, when the class is first used, and every test reads the same files.
    /// </summary>
    static readonly string Source = Cli.TempFile(Model(Table("same", ("id", "INTEGER")), Table("changed", ("id", "INTEGER")), Table("added", ("id", "INTEGER"))));
    static readonly string Target = Cli.TempFile(Model(Table("same", ("id", "INTEGER")), Table("changed", ("id", "TEXT")), Table("removed", ("id", "INTEGER"))));

    [Fact]
    public void VersionListEnginesAndMetadata()
    {
        // The version output must contain the version of the garvoria assembly that this test
        // project references.
        Assert.Contains(typeof(Cli).Assembly.GetReferencedAssemblies().Single(x => x.Name == "garvoria").Version!.ToString(), Cli.Ok("version"));
        var engines = JsonSerializer.Deserialize<string[]>(Cli.Ok("list-engines", "--output", "json"));
        // The list is compared in order, so reordering the engines fails this test.
        Assert.Equal(["postgresql", "sqlite", "sqlserver", "oracle", "mysql", "mariadb"], engines);
        var metadata = Cli.Ok("get-metadata", "sqlite", "--output", "json");
        Assert.Contains("\"model-live\"", metadata);
        Assert.Contains("\"generate-script\"", metadata);
    }

    [Fact]
    public void ModelDefaultIsAnEmptyDatabaseOfTheEngine()
    {
        // An empty model still names its engine: database-engine is sqlite and the objects array
        // has length 0.
        using var model = JsonDocument.Parse(Cli.Ok("model-default", "sqlite"));
        Assert.Equal("sqlite", model.RootElement.GetProperty("database-engine").GetString());
        Assert.Equal(0, model.RootElement.GetProperty("objects").GetArrayLength());
    }

    [Fact]
    public void CompareShowsAddedRemovedAndChangedObjects()
    {
        // In the human view a source-only object shows its type and name before >>, a target-only
        // one shows << before its name and type, and an object in both shows both names around !=
        // or ==.
        var human = Cli.Ok("compare", Source, Target);
        Assert.Matches(@"table\s+added\s+>>", human);
        Assert.Matches(@"<<\s+removed\s+table", human);
        Assert.Matches(@"changed\s+!=\s+changed", human);
        Assert.Matches(@"same\s+==\s+same", human);

        using var json = JsonDocument.Parse(Cli.Ok("compare", Source, Target, "--output", "json"));
        // Four entries, one per table name across both models: same, changed, added and removed.
        Assert.Equal(4, json.RootElement.GetArrayLength());
    }

    [Fact]
    public void GenerateScriptCreatesWhatTheSourceHasAndObjectsSelectOneDifference()
    {
        // The script brings Target to Source, so the source-only table is created and the
        // target-only one is dropped.
        using var script = JsonDocument.Parse(Cli.Ok("generate-script", Source, Target, "--output", "json"));
        var sql = script.RootElement.GetProperty("Script").GetString()!;
        Assert.Contains("CREATE TABLE \"added\"", sql);
        Assert.Contains("DROP TABLE \"removed\"", sql);

        using var differences = JsonDocument.Parse(Cli.Ok("compare", Source, Target, "--output", "json"));
        // Picks the one difference whose InSource side exists and is named added; its DifferenceId
        // is what --objects selects.
        var addedId = differences.RootElement.EnumerateArray()
            .Single(x => x.GetProperty("InSource").ValueKind != JsonValueKind.Null && x.GetProperty("InSource").GetProperty("Name").GetString() == "added")
            .GetProperty("DifferenceId").GetString()!;
        // With only that id selected, the removed table is not touched, and giving the same id as
        // JSON on stdin with --objects-via-stdin must produce identical output.
        var selected = Cli.Ok("generate-script", Source, Target, "--objects", addedId);
        Assert.Contains("CREATE TABLE \"added\"", selected);
        Assert.DoesNotContain("removed", selected);
        Assert.Equal(selected, Cli.RunWithStdin($"{{\"objects\":[\"{addedId}\"]}}", "generate-script", Source, Target, "--objects-via-stdin").Out);
    }

    [Fact]
    public void GenerateFolderThenModelFolderGivesTheModelBack()
    {
        // generate-folder writes Source out as files, and model-folder reads them back into a
        // model, which must then compare equal to Source.
        var folder = Cli.TempFolder();
        Cli.Ok("generate-folder", Source, folder);
        var roundTrip = Cli.TempFile(Cli.Ok("model-folder", folder));
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", Source, roundTrip));
    }

    [Fact]
    public void GeneratePatchThenApplyPatchBringsTheFolderToTheSource()
    {
        // The folder starts as Target; generate-patch gives the JSON patch toward Source,
        // apply-patch writes it into the folder, and the re-read folder must compare equal to
        // Source.
        var folder = Cli.TempFolder();
        Cli.Ok("generate-folder", Target, folder);
        var patch = Cli.TempFile(Cli.Ok("generate-patch", Source, folder, "--output", "json"));
        Cli.Ok("apply-patch", folder, patch);
        var patched = Cli.TempFile(Cli.Ok("model-folder", folder));
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", Source, patched));
    }

    [Fact]
    public void ParseAndCommandErrorsExitWithTheirCodes()
    {
        // InnerMain is called directly because Cli always adds --IAgreeToTheEula; without that
        // flag, version exits with 4 and stderr names the flag.
        var noEula = new System.Text.StringBuilder();
        var exit = ZalriLio.GarvoRia.Cli.Program.InnerMain(["version"], _ => { }, s => noEula.Append(s),
            ZalriLio.GarvoRia.Cli.Program.FromLogger).GetAwaiter().GetResult();
        Assert.Equal(4, exit);
        Assert.Contains("--IAgreeToTheEula", noEula.ToString());

        // A missing input file exits with 3, and the last stderr line is a JSON error whose
        // ErrorNumberName is InputFileNotFound.
        var missing = Cli.Run("compare", "/no/such/model.json", Target, "--output", "json");
        Assert.Equal(3, missing.ExitCode);
        using var error = JsonDocument.Parse(missing.Err.Trim().Split('\n').Last());
        Assert.Equal("InputFileNotFound", error.RootElement.GetProperty("Error").GetProperty("ErrorNumberName").GetString());

        // The filter file holds truncated JSON, so compare also exits with 3, this time reporting
        // InvalidFilterFile.
        var badFilter = Cli.Run("compare", Source, Target, "--option", "filter-file=" + Cli.TempFile("{\"version\": "), "--output", "json");
        Assert.Equal(3, badFilter.ExitCode);
        Assert.Contains("\"ErrorNumberName\":\"InvalidFilterFile\"", badFilter.Err);
    }
}

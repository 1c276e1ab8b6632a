/*
 * Tests the shared model code directly, without the CLI. Model and Table build sqlite model JSON
 * by string concatenation, and EngineBuilder2Tests reuses them through a static import. Read
 * deserializes that JSON. The tests round-trip a model through JSON and through a folder of
 * per-object files with two serializers, check the difference type the comparer gives each table,
 * and check option defaults and the error codes for bad options.
 */
using System.Text;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineOptionsParsing;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.GarvoRiaAdapter;
using ZalriLio.GarvoRia.Json;
using ZalriLio.GarvoRia.Reporting;
using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The shared machinery every engine rests on: model JSON, folder form, comparison and options.
/// </summary>
public class SharedRulesTests
{
    /// <summary>
    /// Table texts are joined with commas inside the objects array, so zero tables gives an empty
    /// model.
    /// </summary>
    internal static string Model(params string[] tables) =>
        "{\"database-engine\":\"sqlite\",\"database-properties\":{},\"objects\":[" + string.Join(",", tables) + "]}";

    /// <summary>
    /// Names and types are inserted without JSON escaping, so they must be plain identifiers;
    /// Table("a", ("id", "int")) gives a table with fullName "\"a\"" holding one column "\"id\"" of
    /// type int.
    /// </summary>
    internal static string Table(string name, params (string column, string type)[] columns) =>
        $"{{\"objectType\":\"table\",\"fullName\":\"\\\"{name}\\\"\",\"columns\":[" +
        string.Join(",", columns.Select(c => $"{{\"objectType\":\"column\",\"fullName\":\"\\\"{c.column}\\\"\",\"type\":\"{c.type}\"}}")) + "]}";

    static Database Read(string json) => DatabaseJsonDeserializer.DatabaseFromJson(new MemoryStream(Encoding.UTF8.GetBytes(json)));

    [Fact]
    public void ModelJsonAndFolderFormRoundTrip()
    {
        var model = Model(Table("a", ("id", "int"), ("name", "text")), Table("b", ("id", "int")));
        var database = new JsonDatabaseSerializer(new NullObjectToFilenameMapper()).DatabaseFromFile(new FileContents(model));
        // The indented JSON serves as the canonical form, and re-serializing what Read gives back
        // must reproduce it exactly.
        var json = DatabaseJsonSerializer.ToJsonString(database, indented: true);
        Assert.Equal(json, DatabaseJsonSerializer.ToJsonString(Read(json), indented: true));

        foreach (var serializer in new DatabaseSerializerBase[]
                 { new JsonDatabaseSerializer(new NullObjectToFilenameMapper()), new RgmfDatabaseSerializer(new NullObjectToFilenameMapper()) })
        {
            // Each serializer gets its own new temp folder, so files written by one cannot be read
            // by the other.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var scripts = serializer.DatabaseToFolder(database, SerializationOptions.Default, new NullProgressReporter());
            // Both serializers write one .rgm script per table plus model.json, sorted here so
            // write order does not matter.
            Assert.Equal(["a.rgm", "b.rgm", "model.json"], scripts.Scripts.Select(x => x.ScriptName).Order());
            foreach (var script in scripts.Scripts) File.WriteAllText(Path.Combine(folder, script.ScriptName), script.ScriptContents);
            Assert.Equal(json, DatabaseJsonSerializer.ToJsonString(serializer.DatabaseFromFolder(new ExistingFolderPath(folder), new NullProgressReporter()), indented: true));
        }
    }

    [Fact]
    public void ComparisonGivesEachObjectItsDifferenceType()
    {
        var source = Read(Model(Table("same", ("id", "int")), Table("changed", ("id", "int")), Table("added", ("id", "int"))));
        var target = Read(Model(Table("same", ("id", "int")), Table("changed", ("id", "text")), Table("removed", ("id", "int"))));
        // Only the table type is described, so tables are the only kind of object the comparer is
        // given.
        var types = new[] { new ObjectTypeDescriptor(new ObjectType("table"), "Table", "Tables", false) };
        var comparer = new DatabaseComparer(new DefaultDatabaseModelMapper(), new BasicStringComparer());

        var difference = comparer.Run(source, target, types, new NullProgressReporter(),
            OptionsParsing.ParseComparisonOptions(GenericOptions.Default));

        // Objects only in the target have no source name, hence the fallback; ToDictionary would
        // throw if a name appeared twice.
        var byName = difference.Objects.Objects.ToDictionary(x => (x.SourceName ?? x.TargetName)!.ToHumanReadableString(), x => x.DifferenceType);
        Assert.Equal(DifferenceType.Equal, byName["same"]);
        Assert.Equal(DifferenceType.Different, byName["changed"]);
        Assert.Equal(DifferenceType.OnlyInSource, byName["added"]);
        Assert.Equal(DifferenceType.OnlyInTarget, byName["removed"]);
        // Both models declare sqlite as their engine, so the engine name compares Equal.
        Assert.Equal(DifferenceType.Equal, difference.EngineName.DifferenceType);
    }

    [Fact]
    public void OptionParsingAppliesDefaultsAndRejectsBadOptions()
    {
        var deployment = OptionsParsing.ParseDeploymentOptions(GenericDeploymentOptions.Default);
        Assert.True(deployment.IncludeCommentHeader);
        Assert.False(deployment.OmitSchemaNames);

        // A key the parser does not know is rejected with InvalidEngineOption rather than ignored.
        var unknown = Assert.Throws<RgcException>(() => OptionsParsing.ParseComparisonOptions(Options(("no-such-option", "1"))));
        Assert.Equal(ErrorCode.InvalidEngineOption, unknown.ErrorCode);
        // A boolean option with a value that is neither true nor false, here "maybe", fails the
        // same way.
        var notBoolean = Assert.Throws<RgcException>(() => OptionsParsing.ParseDeploymentOptions(
            new GenericDeploymentOptions(new() { ["include-comment-header"] = "maybe" }, null)));
        Assert.Equal(ErrorCode.InvalidEngineOption, notBoolean.ErrorCode);
        // Giving source-schemas by itself is a schema-mapping error, with its own error code.
        var halfMapping = Assert.Throws<RgcException>(() => OptionsParsing.ParseComparisonOptions(Options(("source-schemas", "a"))));
        Assert.Equal(ErrorCode.InvalidSchemaMappings, halfMapping.ErrorCode);
    }

    /// <summary>
    /// ToDictionary throws on duplicate keys, so each option key may appear only once.
    /// </summary>
    static GenericOptions Options(params (string key, string value)[] options) => new(options.ToDictionary(x => x.key, x => x.value));
}

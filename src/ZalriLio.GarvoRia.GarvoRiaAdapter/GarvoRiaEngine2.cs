using System.Text;
using System.Text.Json;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineOptionsParsing;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    /// <summary>
    /// The synchronous, stream-based engine: each call blocks on the same runner, serializers and
    /// fur facts as GarvoRiaEngine, and the model and script operations go through a GarvoRiaEngine
    /// over that runner. The differences Compare hands out are the two compared model files and the
    /// options they were compared with, so the later calls compare them again.
    /// </summary>
    public class GarvoRiaEngine2 : ICompareEngine2, IDisposable
    {
        private readonly IGarvoRia engine;
        private readonly IFurDataPopulator furDataPopulator;
        private readonly GarvoRiaEngine garvoRiaEngine;

        public GarvoRiaEngine2(IGarvoRia engine, IFurDataPopulator furDataPopulator, IObjectToFilenameMapper objectToFilenameMapper, IDatabaseModelMigrator modelMigrator)
        {
            this.engine = engine;
            this.furDataPopulator = furDataPopulator;
            garvoRiaEngine = new GarvoRiaEngine(engine, furDataPopulator, objectToFilenameMapper, modelMigrator);
        }

        public ModelResult2 ModelLive(ConnectionInfo connection, GenericOptions options, IRgcProgressReporter progress) =>
            ToModelResult2(garvoRiaEngine.ModelLive(connection, options, progress).GetAwaiter().GetResult());

        public ModelResult2 ModelFolder(ExistingFolderPath folder, GenericOptions options, IRgcProgressReporter progress) =>
            ToModelResult2(garvoRiaEngine.ModelFolder(folder, options, progress).GetAwaiter().GetResult());

        public ModelResult2 ModelDefault(GenericOptions options) =>
            ToModelResult2(garvoRiaEngine.ModelDefault(options).GetAwaiter().GetResult());

        public ComparisonResult2 Compare(Stream source, Stream target, GenericOptions options, IRgcProgressReporter progress)
        {
            var compared = new ComparedModels(ReadText(source), ReadText(target), options.Options);
            var (sourceModel, targetModel, comparisonOptions, differences) = CompareModels(compared, progress);
            var summary = differences.Objects.Objects.Select(difference => new DiffSummary(
                engine.GenerateDifferenceId(difference, comparisonOptions),
                difference.DifferenceType.ToString(),
                SummaryObject(difference.SourceName, difference.ObjectType),
                SummaryObject(difference.TargetName, difference.ObjectType))).ToArray();
            var furData = GarvoRiaEngine.DatabaseFurFacts.GetFurDataForComparison(sourceModel, targetModel, differences.Objects,
                comparisonOptions.Filter, furDataPopulator);
            return new ComparisonResult2(summary, ToSerializable(JsonSerializer.Serialize(compared)), furData);
        }

        /// <summary>
        /// The script comes back as text and is written nowhere here, so neither runOnTwo nor the
        /// encoding changes it.
        /// </summary>
        public DeploymentScript GenerateScript(Stream differences, GenericDeploymentOptions options, bool runOnTwo, Encoding encoding, IRgcProgressReporter progress)
        {
            var compared = ReadDifferences(differences);
            return garvoRiaEngine.GenerateScript(new FileContents(compared.Source), new FileContents(compared.Target), options, progress)
                .GetAwaiter().GetResult().DeploymentScript;
        }

        public void GenerateFolder(Stream snapshot, FolderPath outputFolder, GenericOptions options, IRgcProgressReporter progress) =>
            WriteScripts(garvoRiaEngine.GenerateFolder(new FileContents(ReadText(snapshot)), options, progress).GetAwaiter().GetResult(), outputFolder.Value);

        public void GenerateGoalFolder(Stream differences, ExistingFolderPath outputFolder, GenericDeploymentOptions options, IRgcProgressReporter progress)
        {
            var compared = ReadDifferences(differences);
            WriteScripts(garvoRiaEngine.GenerateGoalFolder(new FileContents(compared.Source), new FileContents(compared.Target), options, progress)
                .GetAwaiter().GetResult(), outputFolder.Value);
        }

        /// <summary>
        /// The differences whose ids are in objects, each existing side with the SQL that creates it,
        /// as Compare's ids name them.
        /// </summary>
        public ComparisonResult GenerateDiffText(Stream differences, string[] objects, IRgcProgressReporter progress)
        {
            var (sourceModel, targetModel, comparisonOptions, result) = CompareModels(ReadDifferences(differences), progress);
            var selected = result.Objects.Objects
                .Select(difference => (id: engine.GenerateDifferenceId(difference, comparisonOptions), difference))
                .Where(x => objects.Contains(x.id))
                .Select(x => garvoRiaEngine.WithCreationSql(x.difference, comparisonOptions))
                .ToArray();
            return new ComparisonResult(selected, GarvoRiaEngine.DatabaseFurFacts.GetFurDataForComparison(sourceModel, targetModel,
                result.Objects, comparisonOptions.Filter, furDataPopulator));
        }

        /// <summary>
        /// Every object of type "table" in the live model, with its sub-objects of type "column"; the
        /// columns named by a "primaryKey" sub-object are the default comparison key. The model holds
        /// no row counts or generated-column flags, so those stay 0 and false.
        /// </summary>
        public TableSummary Tables(ConnectionInfo connection, GenericOptions options, IRgcProgressReporter progress)
        {
            var (model, initialFurData) = engine.ModelLive(connection, progress).GetAwaiter().GetResult();
            var tables = model.Objects.Where(x => x.ObjectType.Type == "table").Select(table =>
            {
                var subObjects = table.Properties.Values.SelectMany(SubObjects).ToArray();
                var keyColumns = subObjects.Where(x => x.ObjectType.Type == "primaryKey").SelectMany(x => x["columns"].AsNameArray()).ToArray();
                var columns = subObjects.Where(x => x.ObjectType.Type == "column")
                    .Select(column => new StaticDataCandidateColumn(string.Join('.', column.FullName.Last().Parts), keyColumns.Contains(column.FullName.Last()), false))
                    .ToArray();
                return new StaticDataCandidate(table.FullName.AsBigObjectName().Parts, true, 0, columns);
            }).ToArray();
            var furData = GarvoRiaEngine.DatabaseFurFacts.GetFurDataForDatabase(model, furDataPopulator);
            return new TableSummary(tables, FurSupport.CombineFurData(furData, initialFurData));
        }

        public void Dispose()
        {
            // Disposes the shared runner, as GarvoRiaEngine does.
            garvoRiaEngine.Dispose();
        }

        /// <summary>
        /// What a differences stream holds: both model files as given to Compare and its options.
        /// </summary>
        private record ComparedModels(string Source, string Target, Dictionary<string, string> Options);

        private (Database, Database, ComparisonOptions, DatabaseDifference) CompareModels(ComparedModels compared, IRgcProgressReporter progress)
        {
            var source = garvoRiaEngine.DatabaseSerializer.DatabaseFromFile(new FileContents(compared.Source));
            var target = garvoRiaEngine.DatabaseSerializer.DatabaseFromFile(new FileContents(compared.Target));
            var comparisonOptions = OptionsParsing.ParseComparisonOptions(new GenericOptions(compared.Options));
            (source, target, comparisonOptions) = engine.MapDatabases(source, target, comparisonOptions);
            return (source, target, comparisonOptions, engine.Compare(source, target, comparisonOptions, progress).GetAwaiter().GetResult());
        }

        private static ComparedModels ReadDifferences(Stream differences) => JsonSerializer.Deserialize<ComparedModels>(differences);

        /// <summary>
        /// The reader is left undisposed so the caller's stream stays open.
        /// </summary>
        private static string ReadText(Stream stream) => new StreamReader(stream).ReadToEnd();

        private static Serializable ToSerializable(string text) => new(stream => stream.Write(Encoding.UTF8.GetBytes(text)));

        private static ModelResult2 ToModelResult2(ModelResult result) => new(ToSerializable(result.FileContents.Contents), result.FurData);

        private static void WriteScripts(ScriptCollection scripts, string outputFolder)
        {
            foreach (var (scriptName, contents) in scripts.Scripts)
            {
                var fileName = Path.Combine(outputFolder, scriptName);
                Directory.CreateDirectory(Path.GetDirectoryName(fileName)!);
                File.WriteAllText(fileName, contents);
            }
        }

        private static IEnumerable<DatabaseObject> SubObjects(Property property) => property switch
        {
            DatabaseObjectListProperty list => list.Objects,
            DatabaseObjectProperty single => [single.DatabaseObject],
            _ => [],
        };

        private static DiffSummaryObject SummaryObject(ObjectName name, ObjectType type) =>
            name == null ? null : new(type.Type, TwoPartNameChooser.NameWithoutSchema(name), TwoPartNameChooser.SchemaName(name));
    }
}

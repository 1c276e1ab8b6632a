/*
 * Adapts a database comparison engine to ICompareEngine by converting between serialized models
 * and in-memory Database objects around each engine call. Every model read goes through a
 * serializer chain built in the constructor: loaded models are migrated, and single-file models
 * are read and written as JSON, while folders use a format chosen per folder or per option.
 * Modelling operations serialize the result and attach fur data computed from the model.
 * Comparison and script generation parse option bags and map source and target onto each other
 * before calling the engine.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineOptionsParsing;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public partial class GarvoRiaEngine : ICompareEngine
    {
        private readonly IGarvoRia engine;
        private readonly IFurDataPopulator furDataPopulator;
        private readonly IDatabaseSerializer _databaseSerializer;

        public GarvoRiaEngine(IGarvoRia engine, IFurDataPopulator furDataPopulator, IObjectToFilenameMapper objectToFilenameMapper, IDatabaseModelMigrator modelMigrator)
        {
            this.engine = engine;
            this.furDataPopulator = furDataPopulator;
            // Migration wraps format switching, so every model loaded from a file or folder is
            // migrated before use, while written models pass straight through.
            _databaseSerializer = new MigratingDatabaseSerializer(
                new FormatSwitchingDatabaseSerializer(
                    new JsonDatabaseSerializer(objectToFilenameMapper), 
                    new RgmfDatabaseSerializer(objectToFilenameMapper)),
                modelMigrator);
        }

        public async Task<ModelResult> ModelDefault(GenericOptions options)
        {
            var model = await engine.ModelDefault();
            var modelFile = _databaseSerializer.DatabaseToFile(model, options);
            var furData = DatabaseFurFacts.GetFurDataForDatabase(model, furDataPopulator);
            return new ModelResult(modelFile, furData);
        }

        public Task<FileContents> ModelFile(ExistingFilePath filePath, GenericOptions options)
        {
            // Round-trips a model file: loading migrates it and saving re-emits it as JSON, so the
            // returned contents reflect the migrated model.
            return Task.FromResult(_databaseSerializer.DatabaseToFile(_databaseSerializer.DatabaseFromFile(filePath), options));
        }

        public async Task<ModelResult> ModelLive(ConnectionInfo connectionInfo, GenericOptions options, IRgcProgressReporter progress)
        {
            var (model, initialFurData) = await engine.ModelLive(connectionInfo, progress);
            var modelFile = _databaseSerializer.DatabaseToFile(model, options);
            var furData = DatabaseFurFacts.GetFurDataForDatabase(model, furDataPopulator);
            // Fur data from the model is merged with the fur data the engine returned while
            // reading the live database.
            return new ModelResult(modelFile, FurSupport.CombineFurData(furData, initialFurData));
        }

        public Task<ModelResult> ModelFolder(ExistingFolderPath sourceFolder, GenericOptions options, IRgcProgressReporter progress)
        {
            var model = _databaseSerializer.DatabaseFromFolder(sourceFolder, progress);
            var modelFile = _databaseSerializer.DatabaseToFile(model, options);
            var furData = DatabaseFurFacts.GetFurDataForDatabase(model, furDataPopulator);
            return Task.FromResult(new ModelResult(modelFile, furData));
        }

        public async Task<ComparisonResult> Compare(ExistingFilePath sourceFile, ExistingFilePath targetFile, GenericOptions options, IRgcProgressReporter progress)
        {
            progress.Report(new PercentComplete(0, "Getting source model from file"));
            var sourceModel = _databaseSerializer.DatabaseFromFile(sourceFile);
            
            progress.Report(new PercentComplete(20, "Getting target model from file"));
            var targetModel = _databaseSerializer.DatabaseFromFile(targetFile);
            
            progress.Report(new PercentComplete(40, "Reading options"));
            // MapDatabases runs once both models and the options exist and may replace all three,
            // so the comparison and fur-data steps below use the mapped versions.
            var comparisonOptions = OptionsParsing.ParseComparisonOptions(options);

            (sourceModel, targetModel, comparisonOptions) = engine.MapDatabases(sourceModel, targetModel, comparisonOptions);
            
            // File loads and option parsing report 0, 20, 40 and 50 percent, and the engine's own
            // comparison progress is scaled into the 55 to 100 range.
            progress.Report(new PercentComplete(50, "Comparing source and target models"));
            var differencesResult = await engine.Compare(sourceModel, targetModel, comparisonOptions, progress.Partition(55, 100));

            // Fur data is built from the same result objects that are converted to differences,
            // together with the comparison filter.
            var furData = DatabaseFurFacts.GetFurDataForComparison(sourceModel, targetModel, differencesResult.Objects,
                comparisonOptions.Filter, furDataPopulator);

            return new ComparisonResult(Convert(differencesResult.Objects, comparisonOptions), furData);
        }

        public async Task<ScriptGenerationResult> GenerateScript(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress)
        {
            var (comparisonOptions, deploymentOptions) = ParseGenerateScriptOptions(options);
            
            var source = _databaseSerializer.DatabaseFromFile(sourceModel);
            var target = _databaseSerializer.DatabaseFromFile(targetModel);
            
            (source, target, comparisonOptions) = engine.MapDatabases(source, target, comparisonOptions);
            
            progress.Report(new PercentComplete(0, "Generating goal model"));
            // The goal model is always generated with JSON serialization options here, whatever
            // serialization settings the options carry.
            var serializationOptions = new SerializationOptions(ObjectModelFormatOption.Json);
            var goalModel = engine.GenerateGoalModel(source, target, deploymentOptions, serializationOptions, comparisonOptions, progress.Partition(1, 14));
            
            progress.Report(new PercentComplete(15, "Generating difference list"));
            // The differences that get scripted are those between the generated goal model and the
            // target, not between source and target directly.
            var differences = await engine.Compare(goalModel, target, comparisonOptions, progress.Partition(20, 50));
            
            progress.Report(new PercentComplete(55, "Generating deployment plan"));
            // Dependencies come from the mapped source and target models and go to script
            // generation alongside the differences.
            var sourceDependencies = engine.CalculateDependenciesFor(source);
            var targetDependencies = engine.CalculateDependenciesFor(target);
            var script = await engine.GenerateScript(differences, deploymentOptions, sourceDependencies, targetDependencies, progress);
            
            return new ScriptGenerationResult(script, DatabaseFurFacts.GetFurDataForScriptGeneration(script));
        }

        public Task<ScriptCollection> GenerateFolder(FileContents sourceModel, GenericOptions options, IRgcProgressReporter progress)
        {
            var serializationOptions = OptionsParsing.ParseSerializationOptions(options);
            // The loaded, migrated source model is written as a folder in the format parsed from
            // options, which becomes RGMF when unspecified.
            return Task.FromResult(_databaseSerializer.DatabaseToFolder(_databaseSerializer.DatabaseFromFile(sourceModel), serializationOptions, progress));
        }

        public Task<ScriptCollection> GenerateGoalFolder(FileContents sourceModel, FileContents targetModel, GenericDeploymentOptions options, IRgcProgressReporter progress)
        {
            // One option bag carries three option families; each parse receives the other two
            // families' option lists as its second argument.
            var serializationOptions = OptionsParsing.ParseSerializationOptions(options, OptionsParsing.AllDeploymentOptions.Concat(OptionsParsing.AllComparisonOptions).ToArray());
            var deploymentOptions = OptionsParsing.ParseDeploymentOptions(options, OptionsParsing.AllSerializationOptions.Concat(OptionsParsing.AllComparisonOptions).ToArray());
            var comparisonOptions = OptionsParsing.ParseComparisonOptions(options, OptionsParsing.AllDeploymentOptions.Concat(OptionsParsing.AllSerializationOptions).ToArray());
            // The goal model is built with default serialization options; the parsed
            // serializationOptions only decide how the folder is written. Progress is split 0 to
            // 70 for goal generation and 70 to 100 for writing.
            var goalModel = engine.GenerateGoalModel(
                _databaseSerializer.DatabaseFromFile(sourceModel),
                _databaseSerializer.DatabaseFromFile(targetModel),
                deploymentOptions,
                SerializationOptions.Default,
                comparisonOptions,
                progress.Partition(0, 70));
            return Task.FromResult(_databaseSerializer.DatabaseToFolder(goalModel, serializationOptions, progress.Partition(70, 100)));
        }

        public async Task<FurData> RunScript(ConnectionInfo target, ScriptFile sql, GenericOptions options, IRgcProgressReporter progress)
        {
            var runScriptOptions = OptionsParsing.ParseRunScriptOptions(options);
            var result = await engine.RunScript(target, sql, runScriptOptions, progress);
            return DatabaseFurFacts.GetFurDataForScriptExecution(result);
        }

        public EngineMetadata GetMetadata()
        {
            // Advertises all operations and describes each engine object type by its type name,
            // sentence-case singular and plural labels, and schema flag.
            return new EngineMetadata(
                SupportedOperations.All,
                engine.GetObjectTypes().Select(x => new ObjectTypeMetadata(x.Type.Type, x.SentenceCase, x.SentenceCasePlural, x.IsSchema)).ToArray(),
                engine.GetSupportedOptions());
        }

        public void Dispose()
        {
            engine.Dispose();
        }

        /// <summary>
        /// Used by GenerateScript; each parse is given the other family's option list as its second
        /// argument.
        /// </summary>
        internal static (ComparisonOptions, DeploymentOptions) ParseGenerateScriptOptions(GenericDeploymentOptions options)
        {
            var comparisonOptions = OptionsParsing.ParseComparisonOptions(options, OptionsParsing.AllDeploymentOptions);
            var deploymentOptions = OptionsParsing.ParseDeploymentOptions(options, OptionsParsing.AllComparisonOptions);
            return (comparisonOptions, deploymentOptions);
        }

        /// <summary>
        /// Lazily maps each object difference through WithCreationSql; nothing is converted until
        /// the returned sequence is enumerated.
        /// </summary>
        private IEnumerable<Difference> Convert(DatabaseObjectListPropertyDifference differencesResult, ComparisonOptions comparisonOptions)
        {
            return differencesResult.Objects.Select(difference => WithCreationSql(difference, comparisonOptions));
        }

        /// <summary>
        /// Returns null for a null name. Otherwise it invokes the object factory only then, so no
        /// object is produced for an absent side, and pairs the schema-less name, the schema name
        /// and the generated creation SQL.
        /// </summary>
        ObjectWithSql WithSql(ObjectName name, Func<DatabaseObject> obj, ObjectType type)
        {
            if (name == null)
                return null;

            return new ObjectWithSql(
                type.Type, 
                TwoPartNameChooser.NameWithoutSchema(name), 
                TwoPartNameChooser.SchemaName(name), 
                engine.GenerateSingleObjectCreationSql(obj()));
        }
    }
}

/*
 * Builds database models, compares them, and turns the differences into a deployment script that
 * it can also execute, by wiring together the engine-specific parts taken from a DbSpecifics
 * bundle. A typical run first gets models from ModelLive or ModelDefault. MapDatabases then
 * applies any schema mappings, Compare produces a DatabaseDifference, GenerateScript turns that
 * into a script with line-numbered warnings, and RunScript executes it. GenerateGoalModel reuses
 * the comparer to build a merged model, choosing per difference between the source and target
 * version according to the selected difference IDs. Each long-running call reports into a
 * sub-range of the caller's progress reporter.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Comparison;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Runner;

public class RgcRunner : IGarvoRia
{
    private IRgcLogger _logger;
    private readonly ICyclicDependencyResolver _cyclicDependencyResolver;
    private readonly IDatabaseAdapterFactory _databaseAdapterFactory;
    private readonly DatabaseComparer _databaseComparer;
    private readonly IDependenciesCalculator _dependencyCalculator;
    private readonly IDbMetadataProvider _metadataProvider;
    private readonly PlanGenerator _planGenerator;
    private readonly IPlanScripter _planScripter;
    private readonly IDatabasePopulator _populator;
    private readonly ISchemaMapper _schemaMapper;
    private readonly IScriptTaskCounter _scriptTaskCounter;
    private readonly IWarningsCalculator _warningsCalculator;

    public RgcRunner(IRgcLogger logger, DbSpecifics dbSpecifics, IRgcFeatureFlags featureFlags)
    {
        _logger = logger;
        _cyclicDependencyResolver = dbSpecifics.CyclicDependencyResolver;
        _databaseAdapterFactory = dbSpecifics.DatabaseAdapterFactory;
        _databaseComparer = new(dbSpecifics.DatabaseModelMapper, dbSpecifics.StringComparer);
        _dependencyCalculator = dbSpecifics.DependencyCalculator;
        _metadataProvider = dbSpecifics.MetadataProvider;
        // The plan generator receives the same cyclic dependency resolver held in
        // _cyclicDependencyResolver, which GenerateSingleObjectCreationSql passes again to
        // ForObjectDiff.
        _planGenerator = new(_logger,
            dbSpecifics.RebuildDecider,
            dbSpecifics.CyclicDependencyResolver,
            dbSpecifics.PlanModifier,
            featureFlags,
            dbSpecifics.EscalationDecider,
            dbSpecifics.SectionMarkerGenerator
        );
        _planScripter = dbSpecifics.PlanScripter;
        _populator = dbSpecifics.Populator;
        _schemaMapper = dbSpecifics.SchemaMapper;
        _scriptTaskCounter = dbSpecifics.ScriptTaskCounter;
        _warningsCalculator = dbSpecifics.WarningsCalculator;
    }

    public Task<Database> ModelDefault()
    {
        return _populator.PopulateDefault();
    }

    public async Task<(Database model, FurData telemetry)> ModelLive(ConnectionInfo connectionInfo, IRgcProgressReporter progress)
    {
        progress.Report(new(10, "Attempting to connect to database..."));
        var databaseAdapter = _databaseAdapterFactory.GetConnection(connectionInfo);
        // The populator's progress is placed in the 15–90 band, between the connection message at
        // 10 and the summary at 95.
        var result = await _populator.Populate(databaseAdapter, progress.Partition(15, 90));
        progress.Report(new(95, $"Database modelled with {result.model.Objects.Count} objects found"));
        return result;
    }

    public Task<DatabaseDifference> Compare(Database source,
        Database target,
        ComparisonOptions options,
        IRgcProgressReporter progress)
    {
        // The comparison runs synchronously and its result is wrapped in an already completed
        // task; it reports into the 0–85 band.
        var difference = _databaseComparer.Run(
            source,
            target,
            GetObjectTypes(),
            progress.Partition(0, 85),
            options);

        return Task.FromResult(difference);
    }

    public (Database source, Database target, ComparisonOptions unprocessedSchemaMappings) MapDatabases(
        Database source, Database target,
        ComparisonOptions options)
    {
        // Without schema mappings the inputs come back untouched; otherwise both models are mapped
        // and the returned options carry the mappings' AfterMappingsHaveBeenApplied form instead
        // of the originals.
        if (options.SchemaMappings == null)
            return (source, target, options);

        return (_schemaMapper.MapSource(source, options.SchemaMappings),
            _schemaMapper.MapTarget(target, options.SchemaMappings),
            options with { SchemaMappings = options.SchemaMappings.AfterMappingsHaveBeenApplied });
    }

    public Task<DeploymentScript> GenerateScript(
        DatabaseDifference differences,
        DeploymentOptions deploymentOptions,
        IDependencies sourceDependencies,
        IDependencies targetDependencies,
        IRgcProgressReporter progress)
    {
        // The plan is materialised once because it is enumerated twice below, and both
        // enumerations must yield steps in the same order so scripts and warnings stay
        // index-aligned.
        var plan = _planGenerator.Plan(
                differences,
                deploymentOptions,
                sourceDependencies,
                targetDependencies,
                progress.Partition(60, 85))
            .ToArray();

        var schemaObjectTypes = GetObjectTypes()
            .Where(x => x.IsSchema)
            .Select(x => x.Type)
            .ToArray();

        // Collects the names of schemas that themselves appear in the difference, from both sides.
        // Single() requires each schema name to have exactly one part. For example, a schema
        // difference named "sales" on both sides yields one entry after Distinct.
        var schemaNamesToOmitSchemasFor = differences.Objects.Objects
            .Where(x => schemaObjectTypes.Contains(x.ObjectType))
            .SelectMany(x => new[] { x.SourceName, x.TargetName })
            .Where(x => x != null)
            .Select(x => x!.Parts.Single())
            .Distinct()
            .ToArray();

        var context =
            new PlanScriptingContext(deploymentOptions, schemaNamesToOmitSchemasFor, differences.DatabaseLevelProperties);
        var scriptsForEachPlanStep = plan
            .Select(x => _planScripter.Script(x, context).ToArray())
            .ToArray();
        var warningsForEachPlanStep = plan
            .Select(x => _warningsCalculator.CalculateWarningsFor(x).ToArray())
            .ToArray();

        progress.Report(new(90, "Constructing script from plan steps"));
        return Task.FromResult(BuildDeploymentScript(scriptsForEachPlanStep, warningsForEachPlanStep));
    }

    public async Task<TimeSpan> RunScript(ConnectionInfo target, ScriptFile sql, RunScriptOptions options, IRgcProgressReporter progress)
    {
        // Progress counts up to the number of tasks found in the script, and throttled events are
        // summarised as a count of the ones skipped.
        var progressReporter = progress.CountUpToThrottled(
            _scriptTaskCounter.NumberOfTasksInScript(sql),
            numberSkipped => $"{numberSkipped} more script events received. Next:");

        var connection = _databaseAdapterFactory.GetConnection(target, progressReporter);
        var sw = Stopwatch.StartNew();

        // The default database is switched in a separate execution before the script itself runs.
        if (options.DefaultDatabase != null)
        {
            await connection.ExecuteAsync($"USE {options.DefaultDatabase};");
        }

        await connection.ExecuteAsync(sql.ScriptContents);
        // The timing starts after the connection is obtained, so it covers only the optional USE
        // and the script.
        sw.Stop();

        return sw.Elapsed;
    }

    /// <summary>
    ///     <see cref="Model.ObjectType" />s known to this instance of the engine
    /// </summary>
    public ObjectTypeDescriptor[] GetObjectTypes()
    {
        return _metadataProvider.GetTopLevelObjectTypes();
    }

    public OptionsPerCommand GetSupportedOptions()
    {
        return _metadataProvider.GetSupportedOptions();
    }

    public void Dispose()
    {
        // Only the adapter factory is disposed here.
        _databaseAdapterFactory.Dispose();
    }

    public Database GenerateGoalModel(
        Database source,
        Database target,
        DeploymentOptions deploymentOptions,
        SerializationOptions serializationOptions,
        ComparisonOptions comparisonOptions,
        IRgcProgressReporter progress)
    {
        // Comparison uses the 0–60 band and assembling the goal model uses 61–100.
        var difference = _databaseComparer.Run(
            source,
            target,
            GetObjectTypes(),
            progress.Partition(0, 60),
            comparisonOptions);

        var allDifferences = difference.Objects.Objects.ToArray();

        var containsCheckFunction = CreateContainsCheck(deploymentOptions, comparisonOptions, allDifferences);
        var objects = new List<DatabaseObject>();

        var eventCounter = progress.Partition(61,100).CountUpToThrottled(allDifferences.Length,
            numberSkipped => $"{numberSkipped} more objects added to goal model. Next:");
        foreach (var objectDifference in allDifferences)
        {
            // The four cases work like this. A selected difference contributes its source version
            // unless it exists only in the target, in which case the object is left out. An
            // unselected difference keeps its target version unless it exists only in the source,
            // in which case it is left out. With no selection at all, the model therefore matches
            // the source minus target-only objects.
            if (containsCheckFunction(objectDifference))
            {
                if (objectDifference.DifferenceType != DifferenceType.OnlyInTarget)
                {
                    var sourceOrEmpty = objectDifference.ReconstructSourceObject();
                    eventCounter.Report($"Adding {sourceOrEmpty.FullName} to goal model");
                    objects.Add(sourceOrEmpty);
                }
            }
            else if (objectDifference.DifferenceType != DifferenceType.OnlyInSource)
            {
                var targetOrEquivalent = objectDifference.ReconstructTargetObject();
                eventCounter.Report($"Adding {targetOrEquivalent.FullName} to goal model");
                objects.Add(targetOrEquivalent);
            }
        }

        // Everything on the source model except its object list is kept.
        return source with
        {
            Objects = new DatabaseObjectList(objects),
        };
    }

    public string GenerateSingleObjectCreationSql(DatabaseObject databaseObject)
    {
        var dictionary = new PropertyDictionary();
        // Both databases share one property dictionary, so only the single object differs between
        // them.
        var database = new Database(new EngineName("placeholder"), dictionary, new DatabaseObjectList([databaseObject]));
        var empty = new Database(new EngineName("placeholder"), dictionary, new DatabaseObjectList([]));

        // empty compared to our database object creates sql to make that object
        var difference = _databaseComparer.Run(
            database,
            empty,
            GetObjectTypes(),
            new NullProgressReporter(),
            ComparisonOptions.Default);

        // Model validation warnings are ignored for this single-object script.
        var deploymentOptions = DeploymentOptions.Default with
        {
            ModelValidationWarningLevel = ModelValidationWarningLevel.Ignore
        };

        var plan = _planGenerator.ForObjectDiff(
                _logger, _cyclicDependencyResolver)
            .Plan(
                difference,
                deploymentOptions,
                _dependencyCalculator.CalculateDependenciesFor(database),
                _dependencyCalculator.CalculateDependenciesFor(empty),
                new NullProgressReporter());

        var schemaObjectTypes = GetObjectTypes().Where(x => x.IsSchema).Select(x => x.Type).ToArray();
        // FullName.Single() and Parts.Single() require each schema object to have exactly one
        // single-part name.
        var schemaNames = database.Objects.Where(x => schemaObjectTypes.Contains(x.ObjectType))
            .Select(x => x.FullName.Single().Parts.Single()).ToArray();

        var context = new PlanScriptingContext(deploymentOptions, schemaNames,
            difference.DatabaseLevelProperties);
        var planScripts = _planScripter.Script(plan, context);
        return string.Join("\n", planScripts); //joins many sql entries into a single sql string
    }

    private Func<DatabaseObjectPropertyDifference, bool> CreateContainsCheck(DeploymentOptions deploymentOptions, ComparisonOptions comparisonOptions,
        DatabaseObjectPropertyDifference[] differences)
    {
        // A null selection means every difference is included. An empty selection passes the
        // missing-ID check and includes none.
        if (deploymentOptions.SelectedDifferenceIds == null)
            return _ => true;

        var generatedIds = differences
            .Select(objectDifference => GenerateDifferenceId(objectDifference, comparisonOptions))
            .ToHashSet();

        var selectedDifferenceIds = deploymentOptions.SelectedDifferenceIds.ToHashSet();
        // Any requested ID that was not generated from this comparison is reported together with
        // the others in one exception, rather than being silently ignored.
        var missingIds = selectedDifferenceIds.Except(generatedIds).ToArray();

        if (missingIds.Any())
        {
            throw new RgcException(ErrorCode.ObjectSelectionNotFound, $"Could not find the specified difference IDs: {string.Join(",", missingIds)}");
        }
        // The ID is recomputed for each difference checked, using the same options that produced
        // generatedIds, so the IDs match.
        return new Func<DatabaseObjectPropertyDifference, bool>(x =>
            selectedDifferenceIds.Contains(GenerateDifferenceId(x, comparisonOptions)));
    }

    /// <summary>
    /// The ID combines the escaped source name, the escaped target name and the object type. Each
    /// name may lose its schema, judged against that side's own mapped schema list.
    /// </summary>
    public string GenerateDifferenceId(DatabaseObjectPropertyDifference objectDifference, ComparisonOptions comparisonOptions)
        {
            return DifferenceIdChooser.GenerateId(
                MaybeStripSchema(objectDifference.SourceName, 
                    schemaNamesToOmit: comparisonOptions.SchemaMappings?.SourceSchemas,
                    omitSchemaNames: comparisonOptions.OmitSchemaNames)?.ToEscapedString(),
                MaybeStripSchema(objectDifference.TargetName, 
                    schemaNamesToOmit: comparisonOptions.SchemaMappings?.TargetSchemas, 
                    omitSchemaNames: comparisonOptions.OmitSchemaNames)?.ToEscapedString(),
                objectDifference.ObjectType.Type);
        }

    /// <summary>
    /// Strips the leading name part only when schema omission is on, the first part is in the given
    /// list or no list is given, and more than one part exists. Example: ["dbo","Orders"] with
    /// omission on and no list gives ["Orders"]. With the list ["sales"] it stays unchanged, and
    /// ["Orders"] alone is never stripped.
    /// </summary>
    private static ObjectName? MaybeStripSchema(ObjectName? objectName, string[]? schemaNamesToOmit, bool omitSchemaNames)
    {
        if (objectName == null)
            return null;

        if (omitSchemaNames == false)
            return objectName;
        
        if (schemaNamesToOmit != null && !schemaNamesToOmit.Contains(objectName.Parts.FirstOrDefault()))
            return objectName;

        if (objectName.Parts.Length == 1)
            return objectName;

        return new ObjectName(objectName.Parts.Skip(1).ToArray());
    }

    public IDependencies CalculateDependenciesFor(Database db) => _dependencyCalculator.CalculateDependenciesFor(db);

    internal static DeploymentScript BuildDeploymentScript(string[][] scriptsPerPlanStep, StepWarning[][] warningsPerPlanStep)
    {
        // Each plan step must have exactly one script array and one warning array, because they
        // are paired by index below.
        RgcAssertions.FailIf(scriptsPerPlanStep.Length != warningsPerPlanStep.Length, "expected scripted steps and warnings to be generated from the same list of plan steps");

        // All three newline styles are counted, so lines are numbered correctly whatever line
        // endings the step scripts use.
        var newlineMatcher = new Regex("\r\n|\n|\r", RegexOptions.Compiled);
        var scriptBuilder = new StringBuilder();
        var warningBuilder = new List<DeploymentWarning>();
        var currentLineNumber = 1;

        foreach (var (scripts, warnings) in scriptsPerPlanStep.Zip(warningsPerPlanStep))
        {
            // Start by adding all of the warnings generated from this plan step, which are appicable to the first script emitted for the step
            warningBuilder.AddRange(warnings.Select(x => new DeploymentWarning(x.WarningId, x.Message, currentLineNumber)));

            // The joining newlines are counted by the regex along with any inside the scripts.
            var script = string.Join(Environment.NewLine, scripts);
            scriptBuilder.Append(script);

            var newlines = newlineMatcher.Matches(script);
            currentLineNumber += newlines.Count;
            scriptBuilder.Append(Environment.NewLine);
            currentLineNumber++;
        }
        
        return new DeploymentScript(scriptBuilder.ToString(), warningBuilder.ToArray());
    }

}

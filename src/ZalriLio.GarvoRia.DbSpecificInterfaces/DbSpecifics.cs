namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// DTO containing all DB-specific classes used by primary classes
/// </summary>
/// <param name="Populator">Class for populating a database model with metadata</param>
/// <param name="DatabaseAdapterFactory">Class for creating a db adapter from a settings object</param>
/// <param name="PlanScripter">Class that creates migration scripts from a ScriptingPlan object</param>
/// <param name="RebuildDecider">free floating</param>
/// <param name="DependencyCalculator">Class for calculating dependency information between schema objects</param>
/// <param name="DatabaseModelMapper">Class for mapping from a source database entity to a target database entity, 
/// according to how a given key/rename matcher would do</param>
/// <param name="ObjectToFilenameMapper">Class for mapping a database object name to a unique text file filename</param>
/// <param name="WarningsCalculator">Class for calculating migration warnings for a scripting plan</param>
/// <param name="ScriptTaskCounter">Class for counting the number of script tasks in a script task list</param>
/// <param name="CyclicDependencyResolver">Class for resolving cyclic dependencies between database objects by splitting objects into broken up
/// versions, which will then be placed in the proper cyclic group</param>
/// <param name="MetadataProvider">Class for reading and writing database metadata</param>
/// <param name="FurDataPopulator">Class for populating data into tables that match on full uniqueness on each row</param>
/// <param name="DatabaseModelMigrator">Migrates the metadata in a model of a database to a later version, in order to account for schema changes</param>
/// <param name="SchemaMapper">Class for mapping between source and target schema objects, according to how a given key/rename matcher would do</param>
/// <param name="StringComparer">Class for both exact and case-insensitive comparisons on strings according to the rules on a database</param>
/// <param name="PlanModifier">Class for 'post-processing' a plan by adding temp tables, fixing fk constraints, QueryOptimizer related etc.</param>
/// <param name="ScriptExecutor">Class that makes state (ie. FUR), splits "Go" statements, and prints statements to console</param>
/// <param name="SectionMarkerGenerator">Class for generating 'directives' before a query that should be executed</param>
/// <param name="DefaultFilter">Class for creating filters based on the user's filter options</param>
/// <param name="AutomaticallyHandledDifferencesFilter">Class for filtering out any differences we can fix in the scripting plan phase and don't want to report to the user</param>
public record DbSpecifics(
    IDatabasePopulator Populator,
    IDatabaseAdapterFactory DatabaseAdapterFactory,
    IPlanScripter PlanScripter,
    IRebuildDecider RebuildDecider,
    IDependenciesCalculator DependencyCalculator,
    IDatabaseModelMapper DatabaseModelMapper,
    IObjectToFilenameMapper ObjectToFilenameMapper,
    IWarningsCalculator WarningsCalculator,
    IScriptTaskCounter ScriptTaskCounter,
    ICyclicDependencyResolver CyclicDependencyResolver,
    IDbMetadataProvider MetadataProvider,
    IFurDataPopulator FurDataPopulator,
    IDatabaseModelMigrator DatabaseModelMigrator,
    IEscalationDecider EscalationDecider,
    ISchemaMapper SchemaMapper,
    IStringComparer StringComparer,
    IPlanModifier PlanModifier,
    IScriptExecutor ScriptExecutor = null,
    ISectionMarkerGenerator SectionMarkerGenerator = null,
    IDefaultFilter DefaultFilter = null,
    IAutomaticallyHandledDifferencesFilter AutomaticallyHandledDifferencesFilter = null)
{
    public ISectionMarkerGenerator SectionMarkerGenerator { get; init; } = SectionMarkerGenerator ?? new NullSectionMarkerGenerator();
}

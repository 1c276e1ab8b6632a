/*
 * Bundles the engine's database-specific services into one immutable record, so a single value
 * carries a whole set of implementations for populating models, connecting, scripting plans,
 * deciding rebuilds, working out dependencies, mapping objects, naming files, raising warnings and
 * migrating models. Consumers read whichever service they need from it.
 */
#nullable enable
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Output;

namespace ZalriLio.GarvoRia.EngineApi;

/// <summary>
/// As a record, two instances compare equal when their components do, and a with expression can
/// swap one service while keeping the rest.
/// </summary>
public record DbSpecifics(IDatabasePopulator Populator,
                          IDatabaseAdapterFactory DatabaseAdapterFactory,
                          IPlanScripter PlanScripter,
                          IRebuildDecider RebuildDecider,
                          IDependenciesCalculator DependencyCalculator,
                          IDatabaseObjectListMapper DatabaseObjectListMapper,
                          IObjectToFilenameMapper ObjectToFilenameMapper,
                          IWarningsCalculator WarningsCalculator,
                          IScriptTaskCounter ScriptTaskCounter,
                          ICyclicDependencyResolver CyclicDependencyResolver,
                          IDbMetadataProvider MetadataProvider,
                          IFurDataPopulator FurDataPopulator,
                          IDatabaseModelMigrator DatabaseModelMigrator);

/*
 * Reads the server's version number and flavor, rejects versions below the earliest supported one,
 * and picks a catalog query provider for that version. Each object kind is then loaded through
 * that provider and the adapter by a progress-tracking helper. The results are built into a
 * Database whose object references are rewritten to include their parent objects. Telemetry about
 * unsupported objects is gathered last with the same adapter and provider, and both results are
 * returned together. PopulateDefault builds a fixed database holding only a "public" schema,
 * without any server query.
 */
using System.Data.Common;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Postgres.Population;

public class PostgresDatabasePopulator : IDatabasePopulator
{
	/// <summary>
	/// Feature flags handed unchanged to every population step.
	/// </summary>
	private readonly IRgcFeatureFlags ft;

	public PostgresDatabasePopulator(IRgcFeatureFlags featureFlags)
	{
		ft = featureFlags;
	}

	/// <summary>
	/// The version is fetched first because it decides which query provider every later step uses.
	/// </summary>
	public async Task<(Database, FurData)> Populate(IDatabaseAdapter adapter, IRgcProgressReporter progressReporter)
	{
		var serverInfo = await GetEngineVersion(adapter);
		if (serverInfo.VersionNumber < PostgresVersions.vEarliestSupported)
			throw new RgcException(ErrorCode.UnsupportedDatabaseVersion, SensitiveString.KnownSafe($"Postgres version unsupported: {serverInfo}"));

		var queryProvider = GetQueryProvider(serverInfo.VersionNumber);
		// Each tuple pairs a deferred population call with the label used for progress reporting,
		// and the helper combines their outputs into one object list.
		var databaseObjectList = await DatabasePopulatorUtils.PopulateObjectsWithProgressTracking(
		[
			(() => NamespacePopulation.PopulateNamespaces(queryProvider, adapter, ft), "schemas"),
			(() => UserDefinedTypePopulation.PopulateUDTs(queryProvider, adapter, ft), "user-defined types"),
			(() => IndexPopulation.PopulateIndexes(queryProvider, adapter, ft), "indexes"),
			(() => SequencePopulation.PopulateSequences(queryProvider, adapter, ft), "sequences"),
			(() => ForeignKeyPopulation.PopulateForeignKeys(queryProvider, adapter, ft), "foreign keys"),
			(() => FunctionPopulation.PopulateFunctions(queryProvider, adapter, ft), "functions"),
			(() => ViewPopulation.PopulateViews(queryProvider, adapter, ft), "views"),
			(() => AggregatePopulation.PopulateAggregates(queryProvider, adapter, ft), "aggregates"),
			(() => TriggerPopulation.PopulateTriggers(queryProvider, adapter, ft), "triggers"),
			(() => ExtensionPopulation.PopulateExtensions(queryProvider, adapter, ft), "extensions"),
			(() => CompositeTypePopulation.PopulateCompositeTypes(queryProvider, adapter, ft), "composite types"),
			(() => TablePopulation.PopulateTables(queryProvider, adapter, ft), "tables"),
			(() => CollationPopulation.PopulateCollations(queryProvider, adapter, ft), "collations")
		], progressReporter);

		var populatedDb = new Database(new EngineName("postgresql"), DatabaseProperties.Build(serverInfo.VersionNumber, serverInfo.Flavor), databaseObjectList);
		// This runs on the complete object list, because parents such as schemas and tables come
		// from different population steps.
		var fixedUpDb = populatedDb.FixUpObjectReferencesToIncludeParentObjects();

		// Add Telemetry after we've done everything else, for maximal safety
		var furDataResult = await TelemetryPopulation.PopulateUnsupportedObjects(adapter, queryProvider);
		return (fixedUpDb, furDataResult); 
	}

	/// <summary>
	/// No server is contacted here, so the flavor is null and the version is a fixed constant; the
	/// Task comes back already completed.
	/// </summary>
	public Task<Database> PopulateDefault()
	{
		const int engineVersion = 140004;
		Database defaultDb = new Database(
			new EngineName("postgresql"),
			DatabaseProperties.Build(engineVersion, null),
			new DatabaseObjectList(new List<DatabaseObject> { Schema.Build("public") }));
		return Task.FromResult(defaultDb);
	}

	/// <summary>
	/// The upper bounds are checked in ascending order and the first that is not below the version
	/// wins. A version above v12_MAX but at most v13_MAX gets the 13 provider, and anything above
	/// v14_MAX falls through to the 15 provider.
	/// </summary>
	private ICatalogQueryProvider GetQueryProvider(int engineVersion)
	{
		if (engineVersion < PostgresVersions.vEarliestSupported)
			throw new RgcException(ErrorCode.UnsupportedDatabaseVersion, SensitiveString.KnownSafe($"Postgres version unsupported: {engineVersion}"));

		if (engineVersion <= PostgresVersions.v9_MAX)
			return new Postgres9CatalogQueryProvider();
		else if (engineVersion <= PostgresVersions.v10_MAX)
			return new Postgres10CatalogQueryProvider();
		else if (engineVersion <= PostgresVersions.v11_MAX)
			return new Postgres11CatalogQueryProvider();
		else if (engineVersion <= PostgresVersions.v12_MAX)
			return new Postgres12CatalogQueryProvider();
		else if (engineVersion <= PostgresVersions.v13_MAX)
			return new Postgres13CatalogQueryProvider();
		else if (engineVersion <= PostgresVersions.v14_MAX)
			return new Postgres14CatalogQueryProvider();
		else
			return new Postgres15CatalogQueryProvider();
	}

	private static async Task<ServerInfo> GetEngineVersion(IDatabaseAdapter adapter)
	{
		try
		{
			// Single throws unless the query yields exactly one row, and that exception is not a
			// DbException.
			var row = (await adapter.QueryAsync<ServerVersionNumbers>(
				"SELECT current_setting('server_version_num') AS version_number, current_setting('server_version') AS version;"
				)).Single();
			// A server_version string containing "-YB-" is classed as Yugabyte; any other string
			// counts as plain Postgres.
			var flavor = row.version.Contains("-YB-") ? PostgresFlavor.Yugabyte : PostgresFlavor.Postgres;
			// The numeric setting is parsed rather than the display string, so ordering
			// comparisons against PostgresVersions work on integers.
			return new ServerInfo(int.Parse(row.version_number), flavor);
		}
		catch (DbException exception)
		{
			// Handle the error if we failed explicitly because it isn't possible to look this up in the database
			if (exception.SqlState is PostgresErrorCodes.UndefinedObject or PostgresErrorCodes.UndefinedFunction)
				throw new RgcException(ErrorCode.UnsupportedDatabaseVersion, SensitiveString.KnownSafe("Postgres version unsupported: too old"));
			// Other database errors are rethrown unchanged with their original stack trace.
			throw;
		}
	}

	/// <summary>
	/// The snake_case property names match the column aliases in the version query.
	/// </summary>
	private record ServerVersionNumbers(string version_number, string version);
	private record ServerInfo(int VersionNumber, PostgresFlavor Flavor);
}

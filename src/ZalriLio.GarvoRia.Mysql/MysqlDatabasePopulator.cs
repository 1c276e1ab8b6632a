/*
 * Reads the schema of a MySQL or MariaDB server into a Database model. Populate first asks the
 * server for its version. It uses the flavor and version number to pick a catalog query provider,
 * then passes eight deferred, labelled population steps to a shared helper, which collects their
 * object lists. The finished model has its object references fixed up and is returned with no fur
 * data. PopulateDefault builds an empty MySQL 8.0.29 model without querying a server.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.Mysql.Population;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Mysql;

public class MysqlDatabasePopulator : IDatabasePopulator
{
    public Task<Database> PopulateDefault()
        => Task.FromResult(
            new Database(
                EngineName: new EngineName("mysql"),
                DatabaseLevelProperties: DatabaseProperties.Build(
                    new DatabaseEngineVersionInfo(new Version(8, 0, 29), MysqlDatabaseFlavor.Mysql)
                ),
                Objects: new DatabaseObjectList(new DatabaseObject[0])
            )
        );

    public async Task<(Database model, FurData fur)> Populate(
        IDatabaseAdapter adapter,
        IRgcProgressReporter progressReporter
    )
    {
        // This runs outside the try, because the catch needs the version for its tags, so version
        // failures go out untagged.
        DatabaseEngineVersionInfo databaseVersion = await GetDatabaseVersion(adapter);

        try
        {
            var catalogQueryProvider = GetCatalogQueryProvider(databaseVersion);
            // Each lambda delays its catalog query until the helper calls it, and each string
            // labels that step for the progress reporter.
            var objectList = await DatabasePopulatorUtils.PopulateObjectsWithProgressTracking(
                new (Func<Task<DatabaseObjectList>>, string)[]
                {
                    (() => DatabasePopulation.PopulateDatabases(catalogQueryProvider, adapter), "databases"),
                    (() => TablePopulation.PopulateTables(catalogQueryProvider, adapter, databaseVersion), "tables"),
                    (() => IndexPopulation.PopulateIndexes(catalogQueryProvider, adapter), "indexes"),
                    (() => ForeignKeyPopulation.PopulateForeignKey(catalogQueryProvider, adapter), "foreign keys"),
                    (() => ViewPopulation.PopulateViews(catalogQueryProvider, adapter), "views"),
                    (() => ProcedurePopulation.PopulateProcedures(catalogQueryProvider, adapter), "procedures"),
                    (() => FunctionPopulation.PopulateFunctions(catalogQueryProvider, adapter), "functions"),
                    (() => TriggerPopulation.PopulateTriggers(catalogQueryProvider, adapter), "triggers")
                },
                progressReporter
            );

            return (
                new Database(
                        EngineName: new EngineName("mysql"),
                        DatabaseLevelProperties: DatabaseProperties.Build(databaseVersion),
                        Objects: objectList
                    )
                    .FixUpObjectReferencesToIncludeParentObjects(), FurData.None
            );
        }
        catch (Exception e)
        {
            // Tagging the exception with flavor and version gives context to whoever handles it
            // further up.
            e.Data["database-flavor"] = SensitiveString.KnownSafe(databaseVersion.Flavor.ToString());
            e.Data["database-version"] = SensitiveString.KnownSafe(databaseVersion.VersionNumber.ToString());
            // This rethrows the original exception with its stack trace intact.
            ExceptionDispatchInfo.Capture(e).Throw();
            throw;
        }
    }

    /// <summary>
    /// MariaDB always gets its own provider, whatever version it reports.
    /// </summary>
    internal static MySql57CatalogQueryProvider GetCatalogQueryProvider(
        DatabaseEngineVersionInfo versionInfo
    ) {
        if (versionInfo.Flavor == MysqlDatabaseFlavor.MariaDb)
            return new MariaDbCatalogQueryProvider();

        // The build component of "8.0.29" is defined, and an undefined one counts as lower, so
        // 8.0.29 > 8.0 picks the 8.0 provider, while 5.7.40 falls through to 5.7.
        if (versionInfo.VersionNumber > new Version(8, 0))
            return new MySql80CatalogQueryProvider();

        return new MySql57CatalogQueryProvider();
    }

    private static async Task<DatabaseEngineVersionInfo> GetDatabaseVersion(IDatabaseAdapter adapter) {
        // Single throws unless the query returns exactly one row.
        var fullVersionString = (await adapter.QueryAsync<string>("SELECT VERSION();")).Single();
        try {
            // The string is split at the first hyphen only, so "10.6.12-MariaDB-log" gives
            // "10.6.12" and "MariaDB-log", and plain "8.0.29" gives one part.
            var parts = fullVersionString.Split("-", 2);
            var version = Version.Parse(parts[0]);
            // Any other suffix, such as a distribution tag after the hyphen, is treated as MySQL.
            var flavor = parts.Length > 1 && parts[1].StartsWith("MariaDB")
                ? MysqlDatabaseFlavor.MariaDb
                : MysqlDatabaseFlavor.Mysql;
            return new DatabaseEngineVersionInfo(version, flavor);
        }
        catch (Exception e)
        {
            // A version part that Version.Parse rejects ends up here, with the raw string included
            // in the message.
            throw RgcAssertions.UnhandledException(
                SensitiveString.From($"Failed to handle database version string: {fullVersionString}: {e.Message}")
            );
        }
    }
}

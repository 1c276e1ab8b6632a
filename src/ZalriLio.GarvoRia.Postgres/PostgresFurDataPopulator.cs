/*
 * Builds a flat string dictionary of summary facts about a database model: its Postgres version
 * and flavor, then size statistics for tables, functions, procedures and views. Each helper
 * filters database.Objects by object type and converts the matches to their typed form.
 * AddStatistics then reduces one measure to an average and a maximum, stored under keys built from
 * a fixed prefix.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Telemetry;
using DatabaseObject = ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject;

namespace ZalriLio.GarvoRia.Postgres;

public class PostgresFurDataPopulator : IFurDataPopulator
{
    public FurData DatabaseObjectFur(Database database)
    {
        var contents = new Dictionary<string, string>();
        // Version and flavor come from the database-level properties, so these two keys are
        // present even when the database has no objects.
        var databaseLevelVersionFacts = new DatabaseProperties(database.DatabaseLevelProperties);
        contents.Add("database-version", databaseLevelVersionFacts.PostgresInternalVersion.ToString());
        contents.Add("database-flavor", databaseLevelVersionFacts.PostgresFlavor.ToString());

        // Each helper writes its own key prefixes, and Dictionary.Add throws on a duplicate key,
        // so a new helper must not reuse an existing prefix.
        AddTableFacts(contents, database);
        AddFunctionFacts(contents, database);
        AddProcedureFacts(contents, database);
        AddViewFacts(contents, database);

        return new FurData(contents);
    }

    private static void AddTableFacts(IDictionary<string, string> facts, Database database)
    {
        var tables = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTTable)
            .Select(x => x.AsTable()).ToArray();

        // Average throws on an empty sequence, so a type with no objects adds no keys at all
        // rather than zero values.
        if (tables.Any())
        {
            AddStatistics(facts, tables.Select(x => x.Columns.Length), "table-column-count");
        }
    }
    
    private static void AddFunctionFacts(IDictionary<string, string> facts, Database database)
    {
        var functions = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTFunction)
            .Select(x => x.AsFunction()).ToArray();

        if (functions.Any())
        {
            AddStatistics(facts, functions.Select(x => x.Text.Length), "function-text-size");
            AddStatistics(facts, functions.Select(x => x.Arguments.Length), "function-arg-count");
        }
    }
    
    private static void AddProcedureFacts(IDictionary<string, string> facts, Database database)
    {
        var procedures = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTProcedure)
            .Select(x => x.AsProcedure()).ToArray();

        if (procedures.Any())
        {
            AddStatistics(facts, procedures.Select(x => x.Text.Length), "procedure-text-size");
            AddStatistics(facts, procedures.Select(x => x.Arguments.Length), "procedure-arg-count");
        }
    }
    
    private static void AddViewFacts(IDictionary<string, string> facts, Database database)
    {
        var views = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTView)
            .Select(x => x.AsView()).ToArray();

        if (views.Any())
        {
            AddStatistics(facts, views.Select(x => x.Text.Length), "view-text-size");
            AddStatistics(facts, views.Select(x => x.Columns.Length), "view-column-count");
        }
    }

    /// <summary>
    /// Writes "&lt;prefix&gt;-average" with two decimals and "&lt;prefix&gt;-max". For example,
    /// column counts of 3, 4 and 8 give "5.00" and "8".
    /// </summary>
    private static void AddStatistics(IDictionary<string, string> facts, IEnumerable<int> counts, string keyBase)
    {
        facts.Add(keyBase + "-average", counts.Average().ToString("0.00"));
        facts.Add(keyBase + "-max", counts.Max().ToString());
    }
}

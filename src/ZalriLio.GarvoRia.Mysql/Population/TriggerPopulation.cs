/*
 * Reads trigger rows from the provider's catalog query and builds a Trigger from each. When the
 * provider reports that catalog trigger bodies cannot be trusted, each trigger is re-read with
 * SHOW CREATE TRIGGER, one query per trigger, and its body is cut out of the original CREATE
 * statement instead. The Dapper type map is registered before any of those queries run.
 */
using Dapper;
using JetBrains.Annotations;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Mysql.Model;using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.Population
{
    internal static class TriggerPopulation
    {
        public static async Task<DatabaseObjectList> PopulateTriggers(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection)
        {
            // Map column names containing spaces from the SHOW CREATE TRIGGER query onto ShowCreateTriggerRow
            SqlMapper.SetTypeMap(typeof(ShowCreateTriggerRow), new RemoveSpacesFromColumnNames(typeof(ShowCreateTriggerRow)));
            var triggerQuery = catalogQueryProvider.TriggersQuery();
            var results = await connection.QueryAsync<TriggerRow>(triggerQuery);
            // The trust flag is read once and passed down, so every row takes the same path.
            return await FindTriggers(results, catalogQueryProvider.CanTrustTriggerDefinition, connection);
        }

        private static async Task<DatabaseObjectList> FindTriggers(IEnumerable<TriggerRow> allTriggers, bool canTrustTriggerDefinition, IDatabaseAdapter connection)
        {
            var results = new List<DatabaseObject>();
            foreach (var row in allTriggers)
            {
                var actionStatement = row.ActionStatement;

                if (!canTrustTriggerDefinition)
                {
                    // take the trigger body from the original CREATE TRIGGER statement
                    var showCreateTriggerSql = $"SHOW CREATE TRIGGER {Escaped(new ObjectName(row.TriggerSchema, row.TriggerName))}";
                    var triggers = await connection.QueryAsync<ShowCreateTriggerRow>(showCreateTriggerSql);
                    // Single throws unless exactly one row comes back, so the whole population
                    // fails if the trigger is missing by the time this query runs.
                    var sqlOriginalStatements = triggers.Single().SQLOriginalStatement;
                    // The helper receives the whole original statement and returns only the body,
                    // which replaces the catalog's action statement.
                    actionStatement = InformationSchemaRoutinesWorkarounds.ExtractTriggerBodyFromCreateStatement(sqlOriginalStatements);
                }

                // Triggers are added in the order the catalog query returns the rows.
                results.Add(Trigger.Build(row.TriggerSchema, row.TriggerName, row.EventObjectTable,
                    row.ActionTiming, row.EventManipulation, row.ActionOrientation, actionStatement));
            }
            return new DatabaseObjectList(results);
        }

        /// <summary>
        /// Dapper fills this from the catalog query's columns, matching column names to these
        /// properties.
        /// </summary>
        private sealed record TriggerRow(
            string TriggerSchema,
            string TriggerName,
            string EventManipulation,
            string EventObjectTable,
            string ActionOrientation,
            string ActionTiming,
            string ActionStatement);


    }
}

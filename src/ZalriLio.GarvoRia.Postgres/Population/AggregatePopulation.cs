/*
 * Reads aggregate definitions from the database catalog and turns them into model objects. The
 * catalog query provider supplies the SQL, Dapper maps each result row to an AggregateRow, and
 * each row is handed to Aggregate.Build.
 */
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using Dapper;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal class AggregatePopulation
{ 
    public static async Task<DatabaseObjectList> PopulateAggregates(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        return FindAggregates(await connection.QueryAsync<AggregateRow>(catalogQueryProvider.AggregateQuery()));
    }
    private static DatabaseObjectList FindAggregates(IEnumerable<AggregateRow> aggregateRows)
    {
        // Rows become aggregates in query order and are materialised with ToList, giving one
        // Aggregate per row; an empty query result gives an empty list.
        return new DatabaseObjectList(aggregateRows.Select(aggregateRow =>
                Model.Aggregate.Build(aggregateRow.Name,
                    aggregateRow.ArgTypeNames, 
                    aggregateRow.Namespace, 
                    aggregateRow.TransitionFunctionNamespace,
                    aggregateRow.TransitionFunctionName,
                    aggregateRow.StateTypeNamespace,
                    aggregateRow.StateTypeName))
            .ToList());
    }
}

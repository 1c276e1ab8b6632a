/*
 * Loads views and their columns from the catalog with two queries and joins them in memory into
 * view objects. Column rows are grouped by schema and view name, ordered by attribute number and
 * built into column objects with parsed type names. Each view row then looks up its group by the
 * same key. Owner and privileges are carried over only when the Postgres privileges feature flag
 * is on.
 */
using Dapper;
using QuikGraph;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using System.Data.Common;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using Group = System.Text.RegularExpressions.Group;
using static ZalriLio.GarvoRia.Model.ObjectNameParser;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class ViewPopulation
{
    public static async Task<DatabaseObjectList> PopulateViews(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        var viewRows = await connection.QueryAsync<ViewRow>(catalogQueryProvider.ViewQuery());
        var viewColumnRows = await connection.QueryAsync<ViewColumnRow>(catalogQueryProvider.ViewColumnQuery());
        return PopulateViews(viewRows, viewColumnRows, featureFlags);
    }

    private static DatabaseObjectList PopulateViews(
        IEnumerable<ViewRow> viewRows,
        IEnumerable<ViewColumnRow> viewColumnRows,
        IRgcFeatureFlags featureFlags)
    {
        // Grouping first means each (schema, view) key appears once, so ToDictionary cannot meet a
        // duplicate key.
        var viewColumnsByView =
            viewColumnRows
                .GroupBy(row => (row.RelNspname, row.Relname))
                .ToDictionary(x => x.Key, ViewColumns);
        return
            new DatabaseObjectList(
                viewRows
                    .Select(viewRow =>
                    {
                        var nspName = viewRow.NspName;
                        var relName = viewRow.RelName;
                        var definition = viewRow.Definition;
                        var relOptions = viewRow.RelOptions;
                        var materialized = viewRow.Materialized;
                        // The dictionary indexer throws KeyNotFoundException for a view with no
                        // column rows, so every view row needs at least one matching column row.
                        var columns = viewColumnsByView[(viewRow.NspName, viewRow.RelName)];

                        var owner = featureFlags.PostgresPrivileges ? viewRow.Owner : null;
                        var formattedPrivileges = featureFlags.PostgresPrivileges
                            ? PrivilegeFromCatalog.FromAclFormat(viewRow.Privileges, viewRow.Owner, true)?.ToArray()
                            : null;

                        return
                            View.Build(nspName, relName, definition, relOptions, materialized, columns, owner, formattedPrivileges);
                    })
                    .ToList());
    }

    private static DomainTypes.Model.Objects.DatabaseObject[] ViewColumns(IEnumerable<ViewColumnRow> rows) =>
        rows
            .OrderBy(x => x.Attnum)
            .Select(ViewColumn)
            .ToArray();

    private static DomainTypes.Model.Objects.DatabaseObject ViewColumn(ViewColumnRow row) =>
        Model.ViewColumn.Build(row.Attname, Parse(row.TypName));

    private record ViewRow(string NspName, string RelName, string Definition, string[] RelOptions, bool Materialized, string Owner, string[]? Privileges);
    private sealed record ViewColumnRow(short Attnum, string RelNspname, string Relname, string Attname, string TypName);
}

/*
 * Reads the schema list from the Snowflake catalog and returns it as one object list.
 * PopulateSchemas runs the catalog's schema query through the adapter, then FindSchemas turns each
 * row's schema_name into a schema object through Schema.Build.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake.Population;

internal static class SchemaPopulation
{
    public static async Task<DatabaseObjectList> PopulateSchemas(SnowflakeCatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection, IRgcFeatureFlags featureFlags)
    {
        var schemaRows = await connection.QueryAsync<SchemaRow>(catalogQueryProvider.SchemaQuery());
        return FindSchemas(schemaRows);
    }

    private static DatabaseObjectList FindSchemas(IEnumerable<SchemaRow> schemaRows)
    {
        // One schema object per row, in row order, and duplicate names are kept as separate
        // objects.
        var children = schemaRows.Select(s => Schema.Build(s.schema_name)).ToList();
        return new DatabaseObjectList(children);
    }

    internal sealed record SchemaRow(string schema_name);
}

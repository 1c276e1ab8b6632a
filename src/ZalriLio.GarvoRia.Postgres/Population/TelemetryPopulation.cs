/*
 * Queries which unsupported object kinds exist in the database and returns them as string entries
 * of a FurData telemetry payload.
 */
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class TelemetryPopulation
{
    public static async Task<FurData> PopulateUnsupportedObjects(IDatabaseAdapter connection, ICatalogQueryProvider catalogQueryProvider)
    {
        // Each row becomes the key "database-contains-" plus its type, with the value "True" or
        // "False"; a repeated type makes ToDictionary throw.
        return new FurData((await connection.QueryAsync<ObjectExistenceResult>(catalogQueryProvider.UnsupportedObjectsQuery())).ToDictionary(
            x => "database-contains-" + x.type,
            x => x.exists.ToString()));
    }
}

public record ObjectExistenceResult(string type, bool exists);

/*
 * Runs the provider's databases query over the connection and turns each returned row's name into
 * a MySQL database object. The objects are collected into one list in the order the query returns
 * them.
 */
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using System.Linq;
using System.Threading.Tasks;

namespace ZalriLio.GarvoRia.Mysql.Population;

internal static class DatabasePopulation
{
    public static async Task<DatabaseObjectList> PopulateDatabases(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection)
    {
        var query = catalogQueryProvider.DatabasesQuery();
        return FindDatabases(await connection.QueryAsync<DatabaseRow>(query));
    }

    private static DatabaseObjectList FindDatabases(System.Collections.Generic.IEnumerable<DatabaseRow> allDatabases)
    {
        return new DatabaseObjectList(allDatabases.Select(database => MysqlDatabase.Build(database.Name)).ToList());
    }

    /// <summary>
    /// Dapper fills this record by matching column names, so the databases query must return a
    /// column called Name.
    /// </summary>
    private sealed record DatabaseRow(string Name);
}

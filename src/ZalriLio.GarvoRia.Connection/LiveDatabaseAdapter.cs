/*
 * Runs SQL directly on one IDbConnection through Dapper and ADO.NET; each method does its work
 * synchronously and returns an already completed task.
 */
using System.Data;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Connection;

public class LiveDatabaseAdapter : IDatabaseAdapter
{
    private IDbConnection _connection;

    public LiveDatabaseAdapter(IDbConnection connection)
    {
            _connection = connection;
    }
    public Task ExecuteAsync(string sql)
    {
        // Execute reuses Dapper's Query with a placeholder row type and discards the rows.
        return QueryAsync<IDatabaseAdapter.PlaceholderDapperRow>(sql);
    }

    public Task<IDataReader> QueryReaderAsync(string sql)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        return Task.FromResult(command.ExecuteReader());
    }

    public Task<IEnumerable<T>> QueryAsync<T>(string sql)
    {
        return Task.FromResult(_connection.Query<T>(sql));
    }
}

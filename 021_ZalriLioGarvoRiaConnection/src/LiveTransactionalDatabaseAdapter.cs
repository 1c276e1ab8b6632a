using System.Data;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Connection;

public class LiveTransactionalDatabaseAdapter(IDbConnection connection) : IDatabaseAdapter
{
    /// <summary>
    /// Commands run through the query path and commit; the placeholder row type only satisfies the
    /// generic parameter.
    /// </summary>
    public Task ExecuteAsync(string sql) => this.RunSql<IDatabaseAdapter.PlaceholderDapperRow>(sql, t => t.Commit());

    public Task<IEnumerable<T>> QueryAsync<T>(string sql) => this.RunSql<T>(sql, t => t.Rollback());

    /// <summary>
    /// Rows are loaded into a table inside a transaction that is rolled back, so the returned reader
    /// stays usable after the transaction ends.
    /// </summary>
    public Task<IDataReader> QueryReaderAsync(string sql)
    {
        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
        }

        using var transaction = connection.BeginTransaction();
        var table = new DataTable();
        using (var reader = connection.ExecuteReader(sql, transaction: transaction))
        {
            table.Load(reader);
        }

        transaction.Rollback();

        return Task.FromResult<IDataReader>(table.CreateDataReader());
    }

    private async Task<IEnumerable<T>> RunSql<T>(string sql, Action<IDbTransaction> finishTransaction)
    {
        // Only a Closed connection is opened; other states are used as they are.
        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
        }

        using var transaction = connection.BeginTransaction();

        // Dapper buffers by default, so rows are fully read before the transaction ends; an
        // exception here skips finishTransaction and disposal rolls back.
        var rows = await connection.QueryAsync<T>(sql, transaction: transaction);

        finishTransaction(transaction);

        return rows;
    }
}

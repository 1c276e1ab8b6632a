/*
 * Runs each SQL string on one connection, each call in its own transaction, through RunSql.
 * ExecuteAsync commits its statement, while both query methods roll back, so reads leave no
 * changes.
 */
using System.Data;
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Connection;

public class LiveTransactionalDatabaseAdapter(IDbConnection connection) : IDatabaseAdapter
{
    /// <summary>
    /// The placeholder row type lets Dapper's query call run a statement with no result set; the
    /// rows are discarded and the transaction is committed.
    /// </summary>
    public Task ExecuteAsync(string sql) => this.RunSql(t => connection.QueryAsync<IDatabaseAdapter.PlaceholderDapperRow>(sql, transaction: t), t => t.Commit());

    public Task<IEnumerable<T>> QueryAsync<T>(string sql) => this.RunSql(t => connection.QueryAsync<T>(sql, transaction: t), t => t.Rollback());

    /// <summary>
    /// Rows are loaded into a table before the transaction is rolled back, so the returned reader
    /// stays usable after the transaction ends.
    /// </summary>
    public Task<IDataReader> QueryReaderAsync(string sql) => this.RunSql(t =>
    {
        var table = new DataTable();
        using var reader = connection.ExecuteReader(sql, transaction: t);
        table.Load(reader);
        return Task.FromResult<IDataReader>(table.CreateDataReader());
    }, t => t.Rollback());

    private async Task<TResult> RunSql<TResult>(Func<IDbTransaction, Task<TResult>> runQuery, Action<IDbTransaction> finishTransaction)
    {
        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
        }

        using var transaction = connection.BeginTransaction();

        var rows = await runQuery(transaction);

        // This runs only after the query finishes; if the query throws, the step is skipped and
        // the transaction is just disposed.
        finishTransaction(transaction);

        return rows;
    }
}

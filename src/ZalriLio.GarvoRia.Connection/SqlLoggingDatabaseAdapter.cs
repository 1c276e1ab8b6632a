/*
 * Decorates another adapter by writing each SQL statement to the support log, in the same quoted
 * format for all three methods, then delegating the call unchanged.
 */
using System.Data;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Connection;

public class SqlLoggingDatabaseAdapter : IDatabaseAdapter
{
    private readonly IRgcLogger _logger;
    private readonly IDatabaseAdapter _databaseAdapter;

    public SqlLoggingDatabaseAdapter(IRgcLogger logger, IDatabaseAdapter databaseAdapter)
    {
            _logger = logger;
            _databaseAdapter = databaseAdapter;
    }

    public Task ExecuteAsync(string sql)
    {
        // Logs executed statements exactly once before running them on the wrapped adapter.
        _logger.LogSupportInfoForRg($"Executing Sql: \"{sql}\"");
        return _databaseAdapter.ExecuteAsync(sql);
    }

    public Task<IDataReader> QueryReaderAsync(string sql)
    {
        // The log line is written before delegation, so it appears even if the query then fails.
        _logger.LogSupportInfoForRg($"Executing Sql: \"{sql}\"");
        return _databaseAdapter.QueryReaderAsync(sql);
    }

    public Task<IEnumerable<T>> QueryAsync<T>(string sql)
    {
        _logger.LogSupportInfoForRg($"Executing Sql: \"{sql}\"");
        return _databaseAdapter.QueryAsync<T>(sql);
    }
}

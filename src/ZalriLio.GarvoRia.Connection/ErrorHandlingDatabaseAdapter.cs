/*
 * Decorates another adapter so that every call runs inside ExceptionHandler, where database
 * failures are reported and tagged and socket failures are converted; successful results pass
 * through unchanged.
 */
using System.Data;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Connection;

public class ErrorHandlingDatabaseAdapter : IDatabaseAdapter
{
    private IDatabaseAdapter _databaseAdapterImplementation;
    private readonly ExceptionHandler _exceptionHandler;

    public ErrorHandlingDatabaseAdapter(IDatabaseAdapter databaseAdapterImplementation, ExceptionHandler exceptionHandler)
    {
        _databaseAdapterImplementation = databaseAdapterImplementation;
        _exceptionHandler = exceptionHandler;
    }

    public Task ExecuteAsync(string sql)
    {
        return _exceptionHandler.WithExceptionHandling(async () =>
        {
            await _databaseAdapterImplementation.ExecuteAsync(sql);
            // WithExceptionHandling needs a Task<T>, so the untyped execute returns a throwaway
            // object that callers never see.
            return new object();
        });
    }

    public Task<IDataReader> QueryReaderAsync(string sql)
    {
        return _exceptionHandler.WithExceptionHandling(async () => await _databaseAdapterImplementation.QueryReaderAsync(sql));
    }

    public Task<IEnumerable<T>> QueryAsync<T>(string sql)
    {
        return _exceptionHandler.WithExceptionHandling(async () => await _databaseAdapterImplementation.QueryAsync<T>(sql));
    }
}

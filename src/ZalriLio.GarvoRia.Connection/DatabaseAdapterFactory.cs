/*
 * Builds database adapters for a connection description, keeping one open connection per
 * ConnectionInfo in a shared cache that Dispose later closes. Each GetConnection call wraps the
 * cached connection in a live adapter, then an error-handling layer, and, when the LogExecutedSql
 * flag is set, an outer SQL-logging layer. New connections take the JDBC path when the JdbcProxy
 * flag is set and the injected ADO factory otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Connection
{
    public partial class DatabaseAdapterFactory : IDatabaseAdapterFactory, IDisposable
    {
        private readonly Func<ConnectionInfo, IProgress<string>?, Task<IDbConnection>> _createAdoConnection;
        /// <summary>
        /// Keyed by ConnectionInfo, so repeated GetConnection calls with an equal key share one
        /// connection object.
        /// </summary>
        private readonly ConcurrentDictionary<ConnectionInfo, IDbConnection> _connections = new();
        private readonly ExceptionHandler _exceptionHandler;
        private readonly IRgcFeatureFlags _featureFlags;
        private readonly IRgcLogger _logger;

        protected DatabaseAdapterFactory(
            Func<ConnectionInfo, IProgress<string>?, Task<IDbConnection>> createAdoConnection,
            IRgcLogger logger,
            IRgcFeatureFlags featureFlags,
            Action<System.Data.Common.DbException, string> handleException)
        {
            _createAdoConnection = createAdoConnection;
            _logger = logger;
            _exceptionHandler = new ExceptionHandler(handleException);
            _featureFlags = featureFlags;
        }

        public bool UseJdbc => _featureFlags.JdbcProxy != null;

        public IDatabaseAdapter GetConnection(ConnectionInfo connectionInfo, IProgress<string>? progress = null)
        {
            // The progress reporter is only used when the key is not yet cached, since the
            // GetOrAdd factory runs only for a missing entry.
            IDatabaseAdapter adapter = new ErrorHandlingDatabaseAdapter(
                new LiveDatabaseAdapter(
                    _connections.GetOrAdd(connectionInfo, info => CreateConnection(info, progress))
                ), _exceptionHandler);

            // The logging layer sits outside error handling, so each statement is logged before it
            // runs, even if it then fails.
            if (_featureFlags.LogExecutedSql)
                adapter = new SqlLoggingDatabaseAdapter(_logger, adapter);

            return adapter;
        }

        public void Dispose()
        {
            try
            {
                foreach (var connection in _connections.Values)
                {
                    connection.Dispose();
                }
            } catch (Exception ex)
            {
                // Errors while closing are logged instead of thrown, so Dispose itself does not
                // fail.
                _logger.LogSupportInfoForRg($"Error closing database connections: {ex}");
            }
        }

        private IDbConnection CreateConnection(ConnectionInfo connectionInfo, IProgress<string>? progress)
        {
            var jdbc = _featureFlags.JdbcProxy;
            // GetOrAdd needs a synchronous factory, so the ADO task is waited on here; ADO
            // creation is wrapped by the exception handler.
            return jdbc != null
                ? CreateJdbcConnection(connectionInfo, jdbc)
                : CreateAdoConnection(connectionInfo, progress).GetAwaiter().GetResult();
        }

        private Task<IDbConnection> CreateAdoConnection(ConnectionInfo cs, IProgress<string>? progress)
        {
            return _exceptionHandler.WithExceptionHandling(() => _createAdoConnection(cs, progress));
        }
    }
}

using System.Data;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.Connection
{
    public partial class DatabaseAdapterFactory
    {
        /// <summary>
        /// Opens the connection through the JDBC proxy named by the settings; failures go through
        /// the same handler as the direct path.
        /// </summary>
        private IDbConnection CreateJdbcConnection(ConnectionInfo connectionInfo, JdbcProxySettings jdbcProxySettings)
        {
            _logger.LogSupportInfoForRg($"Connecting through the JDBC proxy (JAVA_HOME {jdbcProxySettings.JavaHome})");
            return _exceptionHandler.WithExceptionHandling(() => ZalriLio.JdbcBridge.JdbcBridge.Connect(
                    connectionInfo.JdbcUrl, jdbcProxySettings.JavaHome, jdbcProxySettings.ClassPath,
                    () => _createAdoConnection(connectionInfo, null)))
                .GetAwaiter().GetResult();
        }
    }
}

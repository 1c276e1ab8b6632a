/*
 * Opens SQLite connections for the shared DatabaseAdapterFactory: the file name is taken from the
 * connection's JDBC-style URL and handed to Microsoft.Data.Sqlite, and the connection comes back
 * already open.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Connection;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.SqLite;

public class SqLiteDatabaseAdapterFactory(IRgcLogger logger, IRgcFeatureFlags featureFlags)
    : DatabaseAdapterFactory(CreateAdoConnection,
        logger,
        featureFlags,
        HandleException)
{
    private static async Task<IDbConnection> CreateAdoConnection(ConnectionInfo connectionInfo,
        IProgress<string>? progress = null)
    {
        var conn = new SqliteConnection(
            new SqliteConnectionStringBuilder
                {
                    DataSource = GetSqLiteFilename(connectionInfo),
                }
                .ToString());
        await conn.OpenAsync();
        return conn;
    }

    /// <summary>
    /// Drops the first 12 characters, the length of jdbc:sqlite:, without checking that they match;
    /// jdbc:sqlite:app.db yields app.db.
    /// </summary>
    private static string GetSqLiteFilename(ConnectionInfo connectionInfo) =>
        connectionInfo.JdbcUrl[new ReadOnlySpan<char>("jdbc:sqlite:".ToCharArray()).Length..];

    private static void HandleException(DbException ex, string sql) { }
}

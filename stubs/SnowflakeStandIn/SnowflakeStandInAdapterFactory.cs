// Stands in for the Snowflake service and the Snowflake.Data connection that the engine's
// SnowflakeDatabaseAdapterFactory opens. The engine's own catalog SQL and scripts go, unchanged, to
// the local MariaDB server as the login given by --username/--password (the Snowflake user). That
// login must see only its own databases: they are the Snowflake database's schemas (MariaDB
// compares schema_name != 'INFORMATION_SCHEMA' without case). The account and db of the
// jdbc:snowflake:// URL are not looked up: one login is one Snowflake database. The server is
// SNOWFLAKE_STANDIN_HOST (default 127.0.0.1) and SNOWFLAKE_STANDIN_PORT (default 3306).
using System.Data;
using Dapper;
using MySqlConnector;
using ZalriLio.GarvoRia.Connection;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.SnowflakeStandIn;

public sealed class SnowflakeStandInAdapterFactory : IDatabaseAdapterFactory
{
    private readonly List<MySqlConnection> _connections = new();

    public IDatabaseAdapter GetConnection(ConnectionInfo connectionInfo, IProgress<string>? reportProgress = null)
    {
        var builder = new MySqlConnectionStringBuilder
        {
            Server = Environment.GetEnvironmentVariable("SNOWFLAKE_STANDIN_HOST") ?? "127.0.0.1",
            Port = uint.Parse(Environment.GetEnvironmentVariable("SNOWFLAKE_STANDIN_PORT") ?? "3306"),
            UserID = connectionInfo.Username,
            Password = connectionInfo.Password,
        };
        var connection = new MySqlConnection(builder.ConnectionString);
        _connections.Add(connection);
        connection.Open();
        // Snowflake quotes names with double quotes, as the engine's scripts do.
        connection.Execute("SET SESSION sql_mode = CONCAT(@@sql_mode, ',ANSI_QUOTES')");

        // As the engine's own factory does, DbExceptions pass through the shared handler (the
        // Snowflake one adds nothing).
        return new ErrorHandlingDatabaseAdapter(
            new WithoutPerformanceSchemaRows(new LiveDatabaseAdapter(connection)),
            new ExceptionHandler((_, _) => { }));
    }

    /// <summary>
    /// The engine disposes the factory after each command; a later command opens new connections.
    /// </summary>
    public void Dispose()
    {
        _connections.ForEach(connection => connection.Dispose());
        _connections.Clear();
    }
}

/// <summary>
/// MariaDB shows every login the empty performance_schema tables (global_status, session_status,
/// session_account_connect_attrs), which a Snowflake database never has: rows whose schema_name or
/// table_schema is performance_schema are left out of every query's result.
/// </summary>
internal sealed class WithoutPerformanceSchemaRows(IDatabaseAdapter inner) : IDatabaseAdapter
{
    public Task ExecuteAsync(string sql) => inner.ExecuteAsync(sql);

    public async Task<IEnumerable<T>> QueryAsync<T>(string sql)
    {
        using var reader = await QueryReaderAsync(sql);
        return reader.Parse<T>().ToList();
    }

    public async Task<IDataReader> QueryReaderAsync(string sql)
    {
        var table = new DataTable();
        using (var reader = await inner.QueryReaderAsync(sql))
        {
            table.Load(reader);
        }

        var schemaColumns = table.Columns.Cast<DataColumn>()
            .Where(column => column.ColumnName.Equals("schema_name", StringComparison.OrdinalIgnoreCase)
                             || column.ColumnName.Equals("table_schema", StringComparison.OrdinalIgnoreCase))
            .ToArray();
        foreach (var row in table.Rows.Cast<DataRow>().ToArray())
        {
            if (schemaColumns.Any(column => "performance_schema".Equals(row[column] as string, StringComparison.OrdinalIgnoreCase)))
            {
                table.Rows.Remove(row);
            }
        }

        return table.CreateDataReader();
    }
}

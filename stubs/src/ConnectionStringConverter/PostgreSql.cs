// Stands in for the maker's outside library ZalriLio.ConnectionStringConverter (not served):
// the PostgreSQL JDBC URL -> Npgsql connection string conversion that
// PostgresDatabaseAdapterFactory calls, written from that caller.
using System.Net;
using Npgsql;

namespace ZalriLio.ConnectionStringConverter.Connection.PostgreSql
{
    /// <summary>
    /// What a jdbc:postgresql URL says: host, port, database and the URL's properties.
    /// </summary>
    public class JdbcPostgreSqlConnection
    {
        public string Host { get; set; } = "localhost";
        public int Port { get; set; } = 5432;
        public string? Database { get; set; }
        public string? User { get; set; }
        public string? Password { get; set; }
        public bool? Ssl { get; set; }
        public string? SslMode { get; set; }
        public string? ApplicationName { get; set; }
    }

    /// <summary>
    /// The settings of an Npgsql connection string.
    /// </summary>
    public class NpgSqlConnectionModel
    {
        public string Host { get; set; } = "localhost";
        public int Port { get; set; } = 5432;
        public string? Database { get; set; }
        public string? Username { get; set; }
        public string? Password { get; set; }
        public SslMode? SslMode { get; set; }
        public string? ApplicationName { get; set; }
    }
}

namespace ZalriLio.ConnectionStringConverter.StringConverters.PostgreSql
{
    using ZalriLio.ConnectionStringConverter.Connection.PostgreSql;

    /// <summary>
    /// Reads jdbc:postgresql://host[:port][/database][?key=value&amp;...] (host may be [IPv6]) and
    /// jdbc:postgresql:database (local host).
    /// </summary>
    public class JdbcPostgreSqlConnectionStringConverter
    {
        private const string Prefix = "jdbc:postgresql:";

        public ConversionResult<JdbcPostgreSqlConnection> FromConnectionString(string jdbcUrl)
        {
            var errors = new List<ConversionError>();
            if (jdbcUrl == null || !jdbcUrl.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
            {
                errors.Add(new(ConversionErrorType.InvalidFormat, "url", jdbcUrl, $"expected a URL starting with {Prefix}"));
                return ConversionResult<JdbcPostgreSqlConnection>.Failure(errors);
            }

            var connection = new JdbcPostgreSqlConnection();
            var rest = jdbcUrl.Substring(Prefix.Length);
            var queryStart = rest.IndexOf('?');
            var query = queryStart < 0 ? "" : rest.Substring(queryStart + 1);
            var path = queryStart < 0 ? rest : rest.Substring(0, queryStart);

            if (path.StartsWith("//"))
            {
                path = path.Substring(2);
                var slash = path.IndexOf('/');
                var hostAndPort = slash < 0 ? path : path.Substring(0, slash);
                var database = slash < 0 ? "" : path.Substring(slash + 1);
                ReadHostAndPort(hostAndPort, connection, errors);
                if (database != "")
                    connection.Database = WebUtility.UrlDecode(database);
            }
            else if (path != "" && path != "/")
            {
                connection.Database = WebUtility.UrlDecode(path);
            }

            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                var value = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
                switch (key)
                {
                    case "user":
                        connection.User = value;
                        break;
                    case "password":
                        connection.Password = value;
                        break;
                    case "ssl":
                        if (value == "")
                            connection.Ssl = true;
                        else if (bool.TryParse(value, out var ssl))
                            connection.Ssl = ssl;
                        else
                            errors.Add(new(ConversionErrorType.InvalidValue, key, value, "expected true or false"));
                        break;
                    case "sslmode":
                        connection.SslMode = value;
                        break;
                    case "ApplicationName":
                        connection.ApplicationName = value;
                        break;
                    default:
                        errors.Add(new(ConversionErrorType.UnsupportedProperty, key, value));
                        break;
                }
            }

            return errors.Count > 0
                ? ConversionResult<JdbcPostgreSqlConnection>.Failure(errors)
                : ConversionResult<JdbcPostgreSqlConnection>.Success(connection);
        }

        private static void ReadHostAndPort(string hostAndPort, JdbcPostgreSqlConnection connection, List<ConversionError> errors)
        {
            string host;
            string? port = null;
            if (hostAndPort.StartsWith('['))
            {
                var close = hostAndPort.IndexOf(']');
                if (close < 0)
                {
                    errors.Add(new(ConversionErrorType.InvalidFormat, "host", hostAndPort, "unclosed [ in IPv6 address"));
                    return;
                }
                host = hostAndPort.Substring(1, close - 1);
                var after = hostAndPort.Substring(close + 1);
                if (after.StartsWith(':'))
                    port = after.Substring(1);
                else if (after != "")
                    errors.Add(new(ConversionErrorType.InvalidFormat, "host", hostAndPort));
            }
            else
            {
                var colon = hostAndPort.IndexOf(':');
                host = colon < 0 ? hostAndPort : hostAndPort.Substring(0, colon);
                port = colon < 0 ? null : hostAndPort.Substring(colon + 1);
            }

            if (host != "")
                connection.Host = host;

            if (port != null)
            {
                if (int.TryParse(port, out var portNumber) && portNumber is > 0 and <= 65535)
                    connection.Port = portNumber;
                else
                    errors.Add(new(ConversionErrorType.InvalidValue, "port", port, "expected a port number"));
            }
        }
    }

    /// <summary>
    /// Writes the Npgsql settings as a connection string.
    /// </summary>
    public class NpgSqlConnectionStringConverter
    {
        public ConversionResult<string> ToConnectionString(NpgSqlConnectionModel model)
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = model.Host,
                Port = model.Port
            };
            if (model.Database != null)
                builder.Database = model.Database;
            if (model.Username != null)
                builder.Username = model.Username;
            if (model.Password != null)
                builder.Password = model.Password;
            if (model.SslMode != null)
                builder.SslMode = model.SslMode.Value;
            if (model.ApplicationName != null)
                builder.ApplicationName = model.ApplicationName;
            return ConversionResult<string>.Success(builder.ConnectionString);
        }
    }
}

namespace ZalriLio.ConnectionStringConverter.ModelConverters.PostgreSql
{
    using Npgsql;
    using ZalriLio.ConnectionStringConverter.Connection.PostgreSql;

    /// <summary>
    /// Turns the JDBC settings into Npgsql ones. As in the JDBC driver, ssl=true without an
    /// sslmode means verify-full, and ssl=false means no SSL.
    /// </summary>
    public class NpgSqlToJdbcPostgreSqlConverter
    {
        public ConversionResult<NpgSqlConnectionModel> Convert(JdbcPostgreSqlConnection jdbc)
        {
            var errors = new List<ConversionError>();
            SslMode? sslMode = null;
            if (jdbc.SslMode != null)
            {
                sslMode = jdbc.SslMode switch
                {
                    "disable" => SslMode.Disable,
                    "allow" => SslMode.Allow,
                    "prefer" => SslMode.Prefer,
                    "require" => SslMode.Require,
                    "verify-ca" => SslMode.VerifyCA,
                    "verify-full" => SslMode.VerifyFull,
                    _ => null
                };
                if (sslMode == null)
                    errors.Add(new(ConversionErrorType.InvalidValue, "sslmode", jdbc.SslMode, "expected disable, allow, prefer, require, verify-ca or verify-full"));
            }
            else if (jdbc.Ssl != null)
            {
                sslMode = jdbc.Ssl.Value ? SslMode.VerifyFull : SslMode.Disable;
            }

            if (errors.Count > 0)
                return ConversionResult<NpgSqlConnectionModel>.Failure(errors);

            return ConversionResult<NpgSqlConnectionModel>.Success(new NpgSqlConnectionModel
            {
                Host = jdbc.Host,
                Port = jdbc.Port,
                Database = jdbc.Database,
                Username = jdbc.User,
                Password = jdbc.Password,
                SslMode = sslMode,
                ApplicationName = jdbc.ApplicationName
            });
        }
    }
}

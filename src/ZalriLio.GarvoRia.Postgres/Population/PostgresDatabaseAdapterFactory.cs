/*
 * Gives the base adapter factory a PostgreSQL connection callback and an exception handler. A
 * connection is made by turning the JDBC URL in the connection info into an Npgsql connection
 * string, opening an NpgsqlConnection, and sending server notices to an optional progress
 * reporter. Database exceptions are sorted by SQLSTATE into a few RgcException error codes, each
 * carrying diagnostic fields.
 */
using ZalriLio.ConnectionStringConverter.Connection.PostgreSql;
using ZalriLio.ConnectionStringConverter.ModelConverters.PostgreSql;
using ZalriLio.ConnectionStringConverter.StringConverters.PostgreSql;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Connection;
using ZalriLio.GarvoRia.EngineShared.ConnectionStrings;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;
using Npgsql;

namespace ZalriLio.GarvoRia.Postgres.Population
{
    public class PostgresDatabaseAdapterFactory : DatabaseAdapterFactory
    {
        /// <summary>
        /// The lambda captures logger, so the base class can open a connection with only the
        /// connection info and a progress reporter.
        /// </summary>
        public PostgresDatabaseAdapterFactory(IRgcLogger logger, IRgcFeatureFlags featureFlags) : base((info, progress) => CreateConnection(info, logger, progress), logger, featureFlags, HandleException)
        {
        }

        private static async Task<System.Data.IDbConnection> CreateConnection(DomainTypes.ConnectionInfo connectionInfo, IRgcLogger logger, IProgress<string>? scriptProgress = null)
        {
            var connectionString = ConvertConnectionInfoToNpgsqlFormat(connectionInfo, logger);
            var connection = new NpgsqlConnection(connectionString);
            // Attached before OpenAsync so that notices sent while opening also reach the
            // reporter. With no reporter, the handler does nothing.
            connection.Notice += (_, args) => scriptProgress?.Report(args.Notice.MessageText);
            await connection.OpenAsync();
            return connection;
        }

        /// <summary>
        /// Parses the JDBC URL into a connection model, converts it to an Npgsql model, and writes
        /// that out as a connection string. Each step's result is unwrapped by
        /// ResultOrThrowIfErrors before the next step runs.
        /// </summary>
        internal static string ConvertConnectionInfoToNpgsqlFormat(DomainTypes.ConnectionInfo connectionInfo, IRgcLogger logger)
        {
            var stringConverter = new JdbcPostgreSqlConnectionStringConverter();
            var modelConverter = new NpgSqlToJdbcPostgreSqlConverter();
            var reverseStringConverter = new NpgSqlConnectionStringConverter();

            var postgresConnection = stringConverter.FromConnectionString(connectionInfo.JdbcUrl).ResultOrThrowIfErrors();

            // A null username or password keeps whatever the URL carried. Any non-null value, even
            // an empty string, replaces it.
            if (connectionInfo.Username != null)
            {
                postgresConnection.User = connectionInfo.Username;
            }

            if (connectionInfo.Password != null)
            {
                postgresConnection.Password = connectionInfo.Password;
            }

            var npgSqlConnection = modelConverter.Convert(postgresConnection).ResultOrThrowIfErrors();

            // Sets a default application name only when the URL supplied none.
            npgSqlConnection.ApplicationName ??= "Zalrilio Compare";

            var connectionString = reverseStringConverter.ToConnectionString(npgSqlConnection).ResultOrThrowIfErrors();
            // Both strings are wrapped as unsafe sensitive values because they can contain the
            // password.
            ConnectionStringConversionLogging.LogConnectionStringConversion(logger, SensitiveString.Unsafe(connectionInfo.JdbcUrl), SensitiveString.Unsafe(connectionString));
            return connectionString;
        }

        /// <summary>
        /// For PostgresException and NpgsqlException, every path below throws an RgcException
        /// carrying the same diagnostic data. A DbException of any other type matches no case, and
        /// the method returns without throwing.
        /// </summary>
        private static void HandleException(System.Data.Common.DbException ex, string sql)
        {
            // The SqlState is not categorised as 'sensitive server data' because it is part of our public database engine interop API
            var data = new List<KeyValuePair<string, SensitiveString>>
            {
                KeyValuePair.Create("SqlState", SensitiveString.KnownSafe(ex.SqlState ?? "[null]")),
                KeyValuePair.Create("IsTransient", SensitiveString.KnownSafe(ex.IsTransient.ToString()))
            };

            // Only a PostgresException has InvariantSeverity, so only server errors get this
            // field.
            if (ex is PostgresException postgresException)
            {
                // InvariantSeverity is an older property which is no longer documented but can be found via https://github.com/npgsql/npgsql/blob/9d0f57046f8134116e4b97c5b00175562c6d3102/src/Npgsql/NpgsqlException.cs#L59
                data.Add(KeyValuePair.Create("InvariantSeverity", SensitiveString.KnownSafe(postgresException.InvariantSeverity)));
            }

            // Cases are tried top to bottom. PostgresException derives from NpgsqlException, so
            // the NpgsqlException case must stay last or it would also catch server errors. The
            // six listed codes map to FailedToRunSql before the class checks in the third case are
            // tried.
            switch (ex)
            {
                // Connection and authentication class errors map to ConnectionToDatabaseFailed, the same
                // code used for non-server Npgsql failures.
                case PostgresException pe when
                    PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.ErrorClassConnectionException) ||
                    PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.ErrorClassInvalidAuth):
                    {
                        throw new RgcException(ErrorCode.ConnectionToDatabaseFailed, SensitiveString.Unsafe(ex.Message), data.ToArray());
                    }

                case PostgresException pe when
                    pe.SqlState is "2F002" or "2F003" or "2F004" or "38002" or "38003" or "38004":
                    {
                        throw new RgcException(ErrorCode.FailedToRunSql, SensitiveString.Unsafe(ex.Message), data.ToArray());
                    }

                // Resource, operator-intervention, system and internal error classes, plus three
                // listed codes, become DatabaseInternalError.
                case PostgresException pe
                    when PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.InsufficientResources) ||
                         PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.OperatorIntervention) ||
                         PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.SystemErrors) ||
                         PostgresErrorCodes.MatchesErrorClass(pe, PostgresErrorCodes.InternalError) ||
                         pe.SqlState is "HV001" or "HV014" or "HV00N":
                    {
                        throw new RgcException(ErrorCode.DatabaseInternalError, SensitiveString.Unsafe(ex.Message), data.ToArray());
                    }

                // Any other server-reported error counts as a failure of the SQL being run.
                case PostgresException:
                    {
                        throw new RgcException(ErrorCode.FailedToRunSql, SensitiveString.Unsafe(ex.Message), data.ToArray());
                    }

                // Npgsql failures that carry no server error report are treated as connection
                // failures.
                case NpgsqlException:
                    {
                        throw new RgcException(ErrorCode.ConnectionToDatabaseFailed, SensitiveString.Unsafe(ex.Message), data.ToArray());
                    }
            }
        }
    }
}

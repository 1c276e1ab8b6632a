/*
 * Opens Snowflake ADO.NET connections for the shared adapter factory from a JDBC-style URL plus
 * credentials. The constructor hands the base class a connection delegate and an exception
 * handler. On each connection request the URL is parsed into a Snowflake connection-string
 * builder, and the connection is opened before it is returned.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using LoggerType = ZalriLio.GarvoRia.Reporting.IRgcLogger;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Telemetry;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Snowflake;

public partial class SnowflakeDatabaseAdapterFactory : DatabaseAdapterFactory
{
    public SnowflakeDatabaseAdapterFactory(LoggerType logger, IRgcFeatureFlags featureFlags) : base((info, progress) => CreateAdoConnection(info, logger, progress), logger,
        featureFlags, HandleException)
    {
    }

    private static async Task<IDbConnection> CreateAdoConnection(ConnectionInfo connectionInfo, LoggerType logger,
        IProgress<string>? scriptProgress = null)
    {
        var connectionString = ConvertConnectionInfoToAdonetFormat(connectionInfo, logger).ToString();
        var connection = new global::Snowflake.Data.Client.SnowflakeDbConnection(connectionString);
        await connection.OpenAsync();
        return connection;
    }

    internal static global::Snowflake.Data.Client.SnowflakeDbConnectionStringBuilder ConvertConnectionInfoToAdonetFormat(ConnectionInfo connectionInfo, LoggerType logger)
    {
        var snowflakeMatch = SnowflakeUrlRegex().Match(connectionInfo.JdbcUrl);
        if (!snowflakeMatch.Success)
        {
            throw RgcAssertions.UnhandledException(SensitiveString.From($"Failed to parse {connectionInfo.JdbcUrl}"));
        }

        // Each repetition of the query-string group adds one capture to both groups, so names and
        // values pair up by position. ToDictionary throws on a repeated name, and lookups are
        // case-sensitive, so DB=x is not found as db.
        var keys = snowflakeMatch.Groups["propName"].Captures.Select(x => x.Value);
        var values = snowflakeMatch.Groups["propValue"].Captures.Select(x => x.Value);
        var extraProperties = keys.Zip(values).ToDictionary(x => x.Item1, x => x.Item2);

        var builder = new global::Snowflake.Data.Client.SnowflakeDbConnectionStringBuilder();
        builder["ACCOUNT"] = snowflakeMatch.Groups["account"].Value;
        // A property absent from the URL yields null, which leaves that key unset in the builder.
        builder["DB"] = extraProperties.GetValueOrDefault("db");
        builder["WAREHOUSE"] = extraProperties.GetValueOrDefault("warehouse");
        builder["ROLE"] = extraProperties.GetValueOrDefault("role");
        builder["USER"] = connectionInfo.Username;
        builder["PASSWORD"] = connectionInfo.Password;
        return builder;
    }

    private static void HandleException(DbException ex, string sql)
    {
    }


    /// <summary>
    /// The account may hold only letters, digits and hyphens, and the ? after the host must be
    /// present.
    /// </summary>
    [GeneratedRegex(@"^jdbc:snowflake:\/\/(?'account'[A-Za-z0-9-]+)\.snowflakecomputing\.com\/\?(?:(?'propName'[^=]+)=(?'propValue'[^&]*)&?)*$")]
    private static partial Regex SnowflakeUrlRegex();
}

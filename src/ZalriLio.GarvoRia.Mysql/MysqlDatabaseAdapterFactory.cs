using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Connection;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Mysql;

/// <summary>
/// Opens MySqlConnector connections from jdbc:mysql:// and jdbc:mariadb:// addresses.
/// </summary>
public partial class MysqlDatabaseAdapterFactory(IRgcLogger logger, IRgcFeatureFlags featureFlags)
    : DatabaseAdapterFactory(CreateAdoConnection,
        logger,
        featureFlags,
        HandleException)
{
    private static async Task<IDbConnection> CreateAdoConnection(ConnectionInfo connectionInfo,
        IProgress<string>? progress = null)
    {
        var connection = new MySqlConnection(ConvertConnectionInfoToMySqlConnectorFormat(connectionInfo).ConnectionString);
        await connection.OpenAsync();
        return connection;
    }

    /// <summary>
    /// jdbc:mysql://host[:port][/database][?key=value&amp;…]; the port defaults to 3306. The login
    /// given with the connection info wins over user and password keys in the address; other keys
    /// are not read.
    /// </summary>
    internal static MySqlConnectionStringBuilder ConvertConnectionInfoToMySqlConnectorFormat(ConnectionInfo connectionInfo)
    {
        var match = MysqlUrlRegex().Match(connectionInfo.JdbcUrl);
        if (!match.Success)
        {
            throw new RgcException(ErrorCode.FailedToParseJdbcUrl, SensitiveString.From($"Failed to parse {connectionInfo.JdbcUrl}"));
        }

        var properties = match.Groups["propName"].Captures.Select(x => x.Value)
            .Zip(match.Groups["propValue"].Captures.Select(x => x.Value))
            .ToDictionary(x => x.First, x => x.Second);

        return new MySqlConnectionStringBuilder
        {
            Server = match.Groups["host"].Value,
            Port = match.Groups["port"].Success ? uint.Parse(match.Groups["port"].Value) : 3306,
            Database = match.Groups["database"].Value,
            UserID = connectionInfo.Username ?? properties.GetValueOrDefault("user"),
            Password = connectionInfo.Password ?? properties.GetValueOrDefault("password"),
            // Scripts may set and read @variables, which MySqlConnector would otherwise take for
            // command parameters.
            AllowUserVariables = true
        };
    }

    private static void HandleException(DbException ex, string sql)
    {
    }

    [GeneratedRegex(@"^jdbc:(?:mysql|mariadb):\/\/(?'host'[^:\/?]+)(?::(?'port'\d+))?(?:\/(?'database'[^?]*))?(?:\?(?:(?'propName'[^=&]+)=(?'propValue'[^&]*)&?)*)?$")]
    private static partial Regex MysqlUrlRegex();
}

/*
 * Supplies feature flags, mostly read from environment variables on every property access, so a
 * change in the environment takes effect on the next read.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.Cli;

public class RgcFeatureFlags(bool logExecutedSql = false) : IRgcFeatureFlags
{
    public JdbcProxySettings JdbcProxy => JdbcProxySettings.FromEnvironmentVariables(
        Environment.GetEnvironmentVariable("CLASSPATH"),
        Environment.GetEnvironmentVariable("JAVA_HOME"),
        Environment.GetEnvironmentVariable("GARVORIA_JDBC_PROXY")
    );

    /// <summary>
    /// True when either the constructor argument is set or GARVORIA_SQL_LOGGING exists.
    /// </summary>
    public bool LogExecutedSql => logExecutedSql || Environment.GetEnvironmentVariable("GARVORIA_SQL_LOGGING") != null;
    public bool ShuffleBeforeOrdering => false;
    public int? ShuffleSeed => null;
    /// <summary>
    /// Presence alone turns these flags on, so GARVORIA_PARTITIONEDTABLES=false still enables
    /// partitioned tables.
    /// </summary>
    public bool PostgresPartitionedTables => Environment.GetEnvironmentVariable("GARVORIA_PARTITIONEDTABLES") != null;
    public bool Timescale => Environment.GetEnvironmentVariable("GARVORIA_TIMESCALE") != null;
    public bool PostgresPrivileges => true;
    public bool Snowflake => Environment.GetEnvironmentVariable("GARVORIA_SNOWFLAKE") != null;
}

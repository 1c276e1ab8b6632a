/*
 * Read-only switches for SQL logging, shuffling before ordering with an optional seed, Postgres
 * and Snowflake features, and JDBC proxy settings.
 */
namespace ZalriLio.GarvoRia.Api;

public interface IRgcFeatureFlags
{
    bool LogExecutedSql { get; }
    bool ShuffleBeforeOrdering { get; }
    int? ShuffleSeed { get; }
    bool PostgresPrivileges { get; }
    bool PostgresPartitionedTables { get; }
    JdbcProxySettings JdbcProxy { get; }
    bool Snowflake { get; }
}

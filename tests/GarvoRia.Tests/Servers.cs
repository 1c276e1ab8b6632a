namespace GarvoRia.Tests;

/// <summary>
/// The local database servers the tests use, from environment variables with loopback defaults.
/// </summary>
internal static class Servers
{
    static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : fallback;

    public static readonly string PgUser = Setting("GARVORIA_PG_USER", "garvoria");
    public static readonly string PgPassword = Setting("GARVORIA_PG_PASSWORD", "garvoria");
    public static readonly string MariaDbUser = Setting("GARVORIA_MARIADB_USER", "garvoria");
    public static readonly string MariaDbPassword = Setting("GARVORIA_MARIADB_PASSWORD", "garvoria");

    public static string PgUrl(string database) =>
        $"jdbc:postgresql://{Setting("GARVORIA_PG_HOST", "127.0.0.1")}:{Setting("GARVORIA_PG_PORT", "5432")}/{database}";

    public static string MariaDbUrl(string subprotocol, string database) =>
        $"jdbc:{subprotocol}://{Setting("GARVORIA_MARIADB_HOST", "127.0.0.1")}:{Setting("GARVORIA_MARIADB_PORT", "3306")}/{database}";

    public static string NewName(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N")[..12];

    /// <summary>
    /// Runs SQL on a live database through the program's own run-script.
    /// </summary>
    public static void RunSql(string url, string user, string password, string sql) =>
        Cli.Ok("run-script", url, Cli.TempFile(sql, ".sql"), "--username", user, "--password", password);

    /// <summary>
    /// A new empty PostgreSQL database, made with the program's own run-script.
    /// </summary>
    public static string NewPgDatabase()
    {
        var name = NewName("gvpg");
        RunSql(PgUrl("postgres"), PgUser, PgPassword, $"CREATE DATABASE {name};");
        return PgUrl(name);
    }

    public static string Model(string url, string user, string password) =>
        Cli.TempFile(Cli.Ok("model-live", url, "--username", user, "--password", password));
}

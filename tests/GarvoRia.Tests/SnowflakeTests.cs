/*
 * Runs the Snowflake engine's live verbs through SnowflakeStandInAdapterFactory, passed to
 * Cli.OkWith, as a database user made fresh for each run, and checks how the JDBC URL becomes a
 * connection string. Live and RunScript each create and dispose their own factory and always
 * target the same URL. The main test builds a wanted state, models it, changes the databases,
 * generates a script from wanted to current, applies it, and expects compare to find no
 * difference.
 */
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Snowflake;
using ZalriLio.GarvoRia.SnowflakeStandIn;
using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The Snowflake engine: its offline jobs, and its live jobs through the MariaDB stand-in, as a
/// login that sees only its own databases (the Snowflake database's schemas).
/// </summary>
public class SnowflakeTests
{
    /// <summary>
    /// The verb and its arguments come first, then the fixed URL and credentials.
    /// </summary>
    static string Live(string user, params string[] args)
    {
        using var standIn = new SnowflakeStandInAdapterFactory();
        return Cli.OkWith(standIn, [.. args, "jdbc:snowflake://acct.snowflakecomputing.com/?db=SHOP", "--username", user, "--password", "pw"]);
    }

    static string Model(string user) => Cli.TempFile(Live(user, "model-live"));

    static void RunScript(string user, string sql)
    {
        using var standIn = new SnowflakeStandInAdapterFactory();
        Cli.OkWith(standIn, "run-script", "jdbc:snowflake://acct.snowflakecomputing.com/?db=SHOP", Cli.TempFile(sql, ".sql"), "--username", user, "--password", "pw");
    }

    [Fact]
    public void GeneratedScriptRunThroughTheStandInGivesTheWantedModel()
    {
        Assert.Contains("\"database-engine\":\"snowflake\"", Cli.Ok("model-default", "snowflake"));
        var user = Servers.NewName("gvsf");
        // The backslash escapes the underscore, which would otherwise be a wildcard in the grant's
        // database pattern, so the user gets only databases named with its own name and an
        // underscore.
        Servers.RunSql(Servers.MariaDbUrl("mariadb", "mysql"), Servers.MariaDbUser, Servers.MariaDbPassword,
            $"CREATE USER '{user}'@'%' IDENTIFIED BY 'pw'; GRANT ALL ON `{user}\\_%`.* TO '{user}'@'%';");
        // The view is created so the model can be shown to leave it out.
        RunScript(user, $"CREATE DATABASE {user}_a; CREATE TABLE {user}_a.t1 (id int, new_col int); CREATE VIEW {user}_a.t1_ids AS SELECT id FROM {user}_a.t1; CREATE DATABASE {user}_b; CREATE TABLE {user}_b.t2 (id int);");
        var wanted = Model(user);
        var json = File.ReadAllText(wanted);
        Assert.Contains($"{user}_b", json);
        Assert.DoesNotContain("t1_ids", json);
        Assert.DoesNotContain("performance_schema", json, StringComparison.OrdinalIgnoreCase);
        Assert.DoesNotContain("information_schema", json, StringComparison.OrdinalIgnoreCase);

        // Dropping database b and swapping new_col for old_col makes current differ from wanted in
        // a schema, a table and two columns.
        RunScript(user, $"DROP DATABASE {user}_b; ALTER TABLE {user}_a.t1 DROP COLUMN new_col, ADD COLUMN old_col int;");
        var current = Model(user);
        // Wanted is the source and current the target, so the script must recreate b and its
        // table, add new_col and drop old_col.
        var script = Cli.Ok("generate-script", wanted, current);
        foreach (var step in new[] { $"CREATE SCHEMA \"{user}_b\"", "CREATE TABLE", "ADD COLUMN \"new_col\"", "DROP COLUMN \"old_col\"" })
            Assert.Contains(step, script);
        // Compare marks the changed table t1 with != between its two full names.
        Assert.Matches(@"\.t1\s+!=\s+\S+\.t1", Cli.Ok("compare", wanted, current));

        RunScript(user, script);
        // After the script runs, compare prints none of its difference markers.
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", wanted, Model(user)));
    }

    [Fact]
    public void TheJdbcUrlBecomesASnowflakeConnectionString()
    {
        // The host's first label becomes ACCOUNT, the db and role query values become DB and ROLE,
        // and the user and password come from ConnectionInfo: my-acct.snowflakecomputing.com gives
        // ACCOUNT my-acct.
        var builder = SnowflakeDatabaseAdapterFactory.ConvertConnectionInfoToAdonetFormat(
            new ConnectionInfo("jdbc:snowflake://my-acct.snowflakecomputing.com/?db=SALES&role=ANALYST", "ann", "secret"), new NullLogger());
        Assert.Equal(["my-acct", "SALES", "ANALYST", "ann", "secret"],
            new[] { "ACCOUNT", "DB", "ROLE", "USER", "PASSWORD" }.Select(key => builder[key]));
        // A host containing spaces cannot be parsed and raises RgcException.
        Assert.Throws<RgcException>(() => SnowflakeDatabaseAdapterFactory.ConvertConnectionInfoToAdonetFormat(
            new ConnectionInfo("jdbc:snowflake://not a host/", "ann", "secret"), new NullLogger()));
    }
}

/*
 * Tests the SQLite engine end to end on database files made by run-script, and its parser on
 * CREATE TABLE text. The main test models two files, generates a script from the wanted model to
 * the current one, runs it on the current file and expects compare to find no difference.
 * JdbcProxyTests checks that model-live run through the JDBC proxy prints the same model as a
 * direct run.
 */
using ZalriLio.GarvoRia.SqLite.Population.Parser;
using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The SQLite engine on files the tests make through run-script.
/// </summary>
public class SqLiteTests
{
    static string Database(string createSql)
    {
        // A new temp folder per call lets every database use the same file name without
        // collisions.
        var path = Path.Combine(Cli.TempFolder(), "db.sqlite");
        Cli.Ok("run-script", "jdbc:sqlite:" + path, Cli.TempFile(createSql, ".sql"));
        return path;
    }

    [Fact]
    public void GeneratedScriptBringsALiveFileToTheChangedModel()
    {
        // Against wanted, person has old instead of email, pet.owner is INTEGER instead of TEXT,
        // and toy is missing.
        var current = Database("CREATE TABLE person (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, old TEXT); CREATE TABLE pet (id INTEGER, owner INTEGER);");
        var wanted = Database("CREATE TABLE person (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, email TEXT); CREATE TABLE pet (id INTEGER, owner TEXT); CREATE TABLE toy (id INTEGER, label VARCHAR(20));");
        var currentModel = Cli.TempFile(Cli.Ok("model-live", "jdbc:sqlite:" + current));
        Assert.Contains("\\u0022old\\u0022", File.ReadAllText(currentModel));
        // AUTOINCREMENT makes SQLite create its internal sqlite_sequence table, which must stay
        // out of the model.
        Assert.DoesNotContain("sqlite_sequence", File.ReadAllText(currentModel));
        var wantedModel = Cli.TempFile(Cli.Ok("model-live", "jdbc:sqlite:" + wanted));

        var script = Cli.Ok("generate-script", wantedModel, currentModel);
        Assert.Contains("CREATE TABLE \"toy\"", script);
        // SQLite has no ALTER COLUMN: a changed column is dropped and added again.
        Assert.Matches("DROP COLUMN \"owner\";[\\s\\S]*ADD COLUMN \"owner\" TEXT;", script);
        // The script is applied to the current file, which is then modelled again and compared
        // with wanted.
        Cli.Ok("run-script", "jdbc:sqlite:" + current, Cli.TempFile(script, ".sql"));

        var deployed = Cli.TempFile(Cli.Ok("model-live", "jdbc:sqlite:" + current));
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", wantedModel, deployed));
    }

    /// <summary>
    /// The cases cover a column with no type (empty TypeName), quoted names with doubled quotes,
    /// bracketed names, a type whose size is dropped (NUMERIC(10, 2) gives NUMERIC) and comments in
    /// both forms.
    /// </summary>
    [Theory]
    [InlineData("CREATE TABLE t (a INTEGER PRIMARY KEY, b TEXT NOT NULL DEFAULT 'x', c)", "t", "a:INTEGER b:TEXT c:")]
    [InlineData("CREATE TABLE \"my table\" (\"odd \"\"name\"\"\" VARCHAR(20), [br] NUMERIC(10, 2), PRIMARY KEY (\"odd \"\"name\"\"\"))", "my table", "odd \"name\":VARCHAR br:NUMERIC")]
    [InlineData("CREATE TABLE s /* note */ (x INT -- trailing\n, y BLOB)", "s", "x:INT y:BLOB")]
    public void ParserReadsTheCreateTableFormsSqLiteStores(string sql, string table, string columns)
    {
        var syntax = new SqLiteParser().Parse(new SqLiteLexer().Lex(sql));
        // The name is a list of parts, joined with dots here.
        Assert.Equal(table, string.Join(".", syntax.Name));
        Assert.Equal(columns, string.Join(" ", syntax.Columns.Select(c => $"{c.Name}:{c.TypeName}")));
    }
}

/// <summary>
/// The JDBC proxy path of DatabaseAdapterFactory, taken when GARVORIA_JDBC_PROXY, CLASSPATH and
/// JAVA_HOME are set (the bridge is a stand-in).
/// </summary>
public class JdbcProxyTests
{
    [Fact]
    public void ModelLiveThroughTheJdbcProxyGivesTheSameModel()
    {
        var path = Path.Combine(Cli.TempFolder(), "db.sqlite");
        Cli.Ok("run-script", "jdbc:sqlite:" + path, Cli.TempFile("CREATE TABLE t (id INTEGER, name TEXT);", ".sql"));
        // With --debug, diagnostics go to Err, where a direct run must not mention the proxy.
        var direct = Cli.Run("model-live", "jdbc:sqlite:" + path, "--debug");
        Assert.DoesNotContain("JDBC proxy", direct.Err);

        var variables = new[] { ("GARVORIA_JDBC_PROXY", "1"), ("CLASSPATH", "/opt/jdbc/drivers"), ("JAVA_HOME", "/usr/lib/jvm/default") };
        try
        {
            // These are process-wide variables, and the finally block clears them so later tests
            // take the direct path.
            foreach (var (name, value) in variables) Environment.SetEnvironmentVariable(name, value);
            var proxied = Cli.Run("model-live", "jdbc:sqlite:" + path, "--debug");
            Assert.Equal(0, proxied.ExitCode);
            Assert.Contains("Connecting through the JDBC proxy (JAVA_HOME /usr/lib/jvm/default)", proxied.Err);
            // Output through the proxy must match the direct run exactly.
            Assert.Equal(direct.Out, proxied.Out);
        }
        finally
        {
            // Setting a variable to null removes it.
            foreach (var (name, _) in variables) Environment.SetEnvironmentVariable(name, null);
        }
    }
}

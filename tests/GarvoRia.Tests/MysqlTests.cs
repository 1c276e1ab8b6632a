/*
 * Tests the MySQL / MariaDB engine, against a live server and in isolation. The live test creates
 * a throwaway login and a database that login may use, reads the database's model through the
 * Servers helpers, and drops the database. It then rebuilds the database from a script generated
 * by the Cli and compares the rebuilt server with the saved model. The other tests check that the
 * catalog query provider is chosen by server flavour and version, and that lexer tokens end at the
 * right characters.
 */
using ZalriLio.GarvoRia.Mysql;
using ZalriLio.GarvoRia.Mysql.Lexing;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.Mysql.Population;
using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The MySQL / MariaDB engine against the local MariaDB 10.11, as a login that sees only its own
/// databases.
/// </summary>
public class MysqlTests
{
    /// <summary>
    /// The schema has every object type the model JSON is later checked for, and the ON UPDATE
    /// CURRENT_TIMESTAMP default is what the current_timestamp() check looks for.
    /// </summary>
    const string Schema = """
        CREATE TABLE customer (id INT PRIMARY KEY AUTO_INCREMENT, name VARCHAR(50) NOT NULL DEFAULT 'x',
            created TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP);
        CREATE TABLE orders (id INT PRIMARY KEY, customer_id INT, amount DECIMAL(10,2) DEFAULT 0, INDEX ix_customer (customer_id),
            CONSTRAINT fk_customer FOREIGN KEY (customer_id) REFERENCES customer (id));
        CREATE VIEW big_orders AS SELECT id, amount FROM orders WHERE amount > 100;
        CREATE PROCEDURE add_order(IN p_id INT, IN p_customer INT) INSERT INTO orders (id, customer_id) VALUES (p_id, p_customer);
        CREATE FUNCTION order_total(c INT) RETURNS DECIMAL(10,2) READS SQL DATA RETURN (SELECT SUM(amount) FROM orders WHERE customer_id = c);
        CREATE TRIGGER orders_default BEFORE INSERT ON orders FOR EACH ROW SET NEW.amount = COALESCE(NEW.amount, 0);
        """;

    [Fact]
    public void LiveModelScriptsBackIntoAnEmptyServerThatThenComparesEqual()
    {
        var user = Servers.NewName("gvmy");
        // The grant covers only databases named with the user name and an underscore; the
        // underscore is escaped so it is taken literally, not as a wildcard.
        Servers.RunSql(Servers.MariaDbUrl("mariadb", "mysql"), Servers.MariaDbUser, Servers.MariaDbPassword,
            $"CREATE USER '{user}'@'%' IDENTIFIED BY 'pw'; GRANT ALL ON `{user}\\_%`.* TO '{user}'@'%';");
        var database = user + "_shop";
        Servers.RunSql(Servers.MariaDbUrl("mariadb", ""), user, "pw", $"CREATE DATABASE {database}; USE {database}; {Schema}");

        var model = Servers.Model(Servers.MariaDbUrl("mariadb", database), user, "pw");
        var json = File.ReadAllText(model);
        foreach (var type in new[] { "database", "table", "primaryKey", "index", "foreignKey", "view", "procedure", "function", "trigger" })
            Assert.Contains($"\"objectType\":\"{type}\"", json);
        Assert.Contains("current_timestamp()", json);
        // Reading the same database through the mysql URL scheme must give JSON identical to the
        // mariadb scheme.
        Assert.Equal(json, File.ReadAllText(Servers.Model(Servers.MariaDbUrl("mysql", database), user, "pw")));

        var script = Cli.Ok("generate-script", model, Cli.TempFile(Cli.Ok("model-default", "mariadb")));
        // The database is dropped first, so the script must create it again on its own.
        Servers.RunSql(Servers.MariaDbUrl("mariadb", ""), user, "pw", $"DROP DATABASE {database};");
        Servers.RunSql(Servers.MariaDbUrl("mariadb", ""), user, "pw", script);

        // The comparison passes only if its output has none of the markers <<, >> or !=.
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", model, Servers.Model(Servers.MariaDbUrl("mariadb", database), user, "pw")));
    }

    /// <summary>
    /// For example, MariaDB 10.11.1 must give MariaDbCatalogQueryProvider, and MySQL 5.7.1 must
    /// give MySql57CatalogQueryProvider.
    /// </summary>
    [Theory]
    [InlineData(10, 11, true, typeof(MariaDbCatalogQueryProvider))]
    [InlineData(8, 0, false, typeof(MySql80CatalogQueryProvider))]
    [InlineData(5, 7, false, typeof(MySql57CatalogQueryProvider))]
    public void TheCatalogQueriesFollowTheServersFlavourAndVersion(int major, int minor, bool mariaDb, Type provider) =>
        Assert.Equal(provider, MysqlDatabasePopulator.GetCatalogQueryProvider(new DatabaseEngineVersionInfo(new Version(major, minor, 1), mariaDb ? MysqlDatabaseFlavor.MariaDb : MysqlDatabaseFlavor.Mysql)).GetType());

    /// <summary>
    /// In the second case, "-2" after "x" is expected as one NUM token rather than a minus sign and
    /// a number.
    /// </summary>
    [Theory]
    [InlineData("a/* c */b", "IDENTIFIER:a COMMENT_MULTI_LINE:/* c */ IDENTIFIER:b")]
    [InlineData("1+fee.x-2", "NUM:1 PLUS:+ IDENTIFIER:fee DOT:. IDENTIFIER:x NUM:-2")]
    public void ATokenEndsWithoutSwallowingTheNextCharacters(string text, string expected)
    {
        // Comment tokens are kept so the test can check where the comment starts and ends.
        var lexer = new SqlLexer(new LexBuffer(text.GetEnumerator()), SqlLexerOptions.IncludeWhitespaceAndCommentTokens);
        var tokens = lexer.Iterate().Where(x => x.Type != SqlTokenType.EOF).Select(x => $"{x.Type}:{x.Text}");
        Assert.Equal(expected, string.Join(" ", tokens));
    }
}

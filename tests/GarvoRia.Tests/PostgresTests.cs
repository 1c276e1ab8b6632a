using Xunit;

namespace GarvoRia.Tests;

/// <summary>
/// The PostgreSQL engine against the local PostgreSQL 15 server.
/// </summary>
public class PostgresTests
{
    const string Schema = """
        CREATE SCHEMA shop;
        CREATE TYPE shop.mood AS ENUM ('happy', 'sad');
        CREATE SEQUENCE shop.order_numbers START 100;
        CREATE TABLE shop.customer (id integer PRIMARY KEY, name text NOT NULL, mood shop.mood);
        CREATE TABLE shop.orders (id integer PRIMARY KEY, number integer DEFAULT nextval('shop.order_numbers'),
            customer_id integer REFERENCES shop.customer (id));
        CREATE INDEX orders_customer ON shop.orders (customer_id);
        CREATE VIEW shop.happy_customers AS SELECT id, name FROM shop.customer WHERE mood = 'happy';
        CREATE FUNCTION shop.order_count(c integer) RETURNS bigint LANGUAGE sql AS $$ SELECT count(*) FROM shop.orders WHERE customer_id = c $$;
        """;

    [Fact]
    public void LiveModelScriptsIntoAnEmptyDatabaseThatThenComparesEqual()
    {
        var original = Servers.NewPgDatabase();
        Servers.RunSql(original, Servers.PgUser, Servers.PgPassword, Schema);
        var model = Servers.Model(original, Servers.PgUser, Servers.PgPassword);
        var json = File.ReadAllText(model);
        foreach (var type in new[] { "schema", "enum", "sequence", "table", "primaryKey", "foreignKey", "index", "view", "function" })
            Assert.Contains($"\"objectType\":\"{type}\"", json);

        var empty = Cli.TempFile(Cli.Ok("model-default", "postgresql"));
        var script = Cli.Ok("generate-script", model, empty);
        var copy = Servers.NewPgDatabase();
        Servers.RunSql(copy, Servers.PgUser, Servers.PgPassword, script);

        var deployed = Servers.Model(copy, Servers.PgUser, Servers.PgPassword);
        Assert.DoesNotMatch("<<|>>|!=", Cli.Ok("compare", model, deployed));
    }

    [Fact]
    public void ABadPasswordIsAConnectionError()
    {
        var result = Cli.Run("model-live", Servers.PgUrl("postgres"), "--username", Servers.PgUser, "--password", "wrong", "--output", "json");
        Assert.Equal(3, result.ExitCode);
        Assert.Contains("ConnectionToDatabaseFailed", result.Err);
        Assert.Contains("password authentication failed", result.Err);
    }
}

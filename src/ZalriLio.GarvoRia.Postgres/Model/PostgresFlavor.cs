/*
 * Which Postgres-compatible engine a connection targets.
 */
namespace ZalriLio.GarvoRia.Postgres.Model;

public enum PostgresFlavor
{
    Postgres,
    Yugabyte,
}

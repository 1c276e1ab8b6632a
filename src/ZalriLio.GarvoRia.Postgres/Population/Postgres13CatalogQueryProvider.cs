/*
 * Inherits every catalog query from the Postgres12 provider unchanged.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres13CatalogQueryProvider : Postgres12CatalogQueryProvider
{
}

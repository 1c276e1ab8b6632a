/*
 * Inherits every catalog query from the Postgres13 provider unchanged.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

internal class Postgres14CatalogQueryProvider : Postgres13CatalogQueryProvider
{
}

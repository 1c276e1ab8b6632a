/*
 * Supplies the SQL text of the catalog queries, one method per object kind read from the database,
 * including unsupported objects, extensions, collations and column lists.
 */
namespace ZalriLio.GarvoRia.Postgres.Population;

interface ICatalogQueryProvider
{
    string AggregateQuery();
    string CompositeTypeQuery();
    string ExtensionQuery();
    string ForeignKeyQuery();
    string FunctionQuery();
    string IndexQuery();
    string NamespaceQuery();
    string PrimaryKeyQuery();
    string SequenceQuery();
    string TableColumnQuery();
    string TableQuery();
    string TriggerQuery();
    string UnsupportedObjectsQuery();
    string UserDefinedTypeQuery();
    string ViewColumnQuery();
    string ViewQuery();
    string CollationQuery();
}

/*
 * Names a table and schema along with the columns to exclude.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Options;

public record SelectedStaticDataTable(string Table, string Schema, string[] ExcludedColumns);

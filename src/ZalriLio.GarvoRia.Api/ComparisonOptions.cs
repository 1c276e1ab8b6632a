/*
 * Immutable comparison settings, with a shared Default as the starting point.
 */
namespace ZalriLio.GarvoRia.Api;

public record ComparisonOptions(Filter? Filter, SchemaMappings? SchemaMappings, bool OmitSchemaNames, bool IgnoreNewlineStyle, bool DetectTableAndColumnRenames, UnorderedRowHandling UnorderedRowHandling)
{
    /// <summary>
    /// Default sets no filter or schema mappings, turns every flag off and uses
    /// UnorderedRowHandling.Ignore.
    /// </summary>
    public static readonly ComparisonOptions Default = new(null, null, false, false, false, UnorderedRowHandling.Ignore);
}

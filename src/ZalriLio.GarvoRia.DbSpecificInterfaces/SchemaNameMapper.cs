/*
 * Answers lookups against a list of source-to-target schema name pairs, matching names with the
 * supplied StringComparer, so case sensitivity depends on that comparer.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class SchemaNameMapper
{
    private readonly StringComparer _stringComparer;

    private readonly (string sourceSchemaName, string targetSchemaName)[] _mappings;

    public SchemaNameMapper(SchemaMappings mappings, StringComparer stringComparer)
    {
        _stringComparer = stringComparer;
        _mappings = mappings.Mappings;
    }

    public bool IsMappedInSource(string sourceSchemaName)
    {
        return _mappings.Any(m => _stringComparer.Equals(m.sourceSchemaName, sourceSchemaName));
    }

    public bool IsMappedInTarget(string targetSchemaName)
    {
        return _mappings.Any(m => _stringComparer.Equals(m.targetSchemaName, targetSchemaName));
    }

    public string MapNameFromSourceToTarget(string sourceSchemaName)
    {
        // When nothing matches, FirstOrDefault on the tuple array yields (null, null), so the name
        // passes through unchanged. With duplicate source names the first pair wins, so if dbo
        // maps to sales, looking up dbo returns sales.
        return _mappings.FirstOrDefault(m => _stringComparer.Equals(m.sourceSchemaName, sourceSchemaName)).targetSchemaName
            ?? sourceSchemaName;
    }
}

/*
 * Rewrites a database model so that schemas can be compared under a mapping. On the source side,
 * each object in a mapped schema is renamed into its target schema; on the target side, only
 * objects in mapped schemas are kept. Both entry points validate the mapping list first, then walk
 * the model with a visitor that drops an object by returning null. Triggers, views, functions,
 * procedures and foreign keys are rebuilt through their own WithDifferentSchema, while every other
 * object type has only the first part of its first name replaced.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Comparison;

public class MysqlSchemaMapper : ISchemaMapper
{
    public Database MapSource(Database database, SchemaMappings mappings)
    {
        ValidateSchemaMappings(mappings);

        return new SchemaMapperVisitor(mappings, false).VisitDatabase(database);
    }

    public Database MapTarget(Database database, SchemaMappings mappings)
    {
        ValidateSchemaMappings(mappings);

        return new SchemaMapperVisitor(mappings, true).VisitDatabase(database);
    }

    /// <summary>
    /// Rejects mappings where a source or target name repeats, or where a schema named on both
    /// sides is not mapped to itself. For example, a→b plus b→c fails for b, since b is mapped to
    /// c, while a→a plus b→c passes.
    /// </summary>
    private static void ValidateSchemaMappings(SchemaMappings mappings)
    {
        // Duplicates shrink the HashSet, so a count mismatch means some name repeats; the default
        // string comparer makes this check case-sensitive.
        bool NamesAreUnique(IEnumerable<string> names) => new HashSet<string>(names).Count == names.Count();
        if (!NamesAreUnique(mappings.Mappings.Select(x => x.SourceSchema)))
        {
            throw new RgcException(ErrorCode.InvalidSchemaMappings,
                SensitiveString.KnownSafe("Source schema names must be unique"));
        }

        if (!NamesAreUnique(mappings.Mappings.Select(x => x.TargetSchema)))
        {
            throw new RgcException(ErrorCode.InvalidSchemaMappings,
                SensitiveString.KnownSafe("Target schema names must be unique"));
        }

        var schemasIncludedTwice =
            mappings.Mappings.Select(x => x.SourceSchema).Intersect(mappings.Mappings.Select(x => x.TargetSchema)).ToList();

        foreach (var schema in schemasIncludedTwice)
        {
            // Single finds exactly one match here, because the source names were just proven
            // unique and schema is taken from them.
            var mapping = mappings.Mappings.Single(x => x.SourceSchema == schema);
            if (mapping.TargetSchema != schema)
            {
                throw new RgcException(ErrorCode.InvalidSchemaMappings,
                    SensitiveString.KnownSafe($"Schema '{schema}' is in both source and target mappings, but is not mapped to itself"));
            }
        }
    }

    private class SchemaMapperVisitor : DatabaseVisitor
    {
        private readonly bool _isTarget;
        private readonly SchemaNameMapper _mapper;

        public SchemaMapperVisitor(SchemaMappings mappings, bool isTarget)
        {
            // Names are matched ordinally, so schema names that differ only in case count as
            // separate schemas.
            _mapper = new SchemaNameMapper(mappings, StringComparer.Ordinal);
            _isTarget = isTarget;
        }

        protected override DatabaseObject? VisitDatabaseObject(DatabaseObject databaseObject)
        {
            // The base visit runs first; a null from it is passed on, so an object it dropped
            // stays removed.
            var currentDatabaseObject = base.VisitDatabaseObject(databaseObject);
            if (currentDatabaseObject == null)
            {
                return null;
            }

            // The first part of the object's first name is taken as its schema.
            var schemaName = currentDatabaseObject.FullName.First().Parts.First();

            // Target objects are only kept or dropped, never renamed; renaming happens on the
            // source side alone.
            if (_isTarget)
            {
                return _mapper.IsMappedInTarget(schemaName)
                    ? currentDatabaseObject
                    : null;
            }
            
            if (_mapper.IsMappedInSource(schemaName))
            {
                if (currentDatabaseObject.ObjectType == MysqlObjectTypes.OTTrigger)
                    return currentDatabaseObject.AsTrigger().WithDifferentSchema(_mapper);
                if (currentDatabaseObject.ObjectType == MysqlObjectTypes.OTView)
                    return currentDatabaseObject.AsView().WithDifferentSchema(_mapper);
                if (currentDatabaseObject.ObjectType == MysqlObjectTypes.OTFunction)
                    return currentDatabaseObject.AsFunction().WithDifferentSchema(_mapper);
                if (currentDatabaseObject.ObjectType == MysqlObjectTypes.OTProcedure)
                    return currentDatabaseObject.AsProcedure().WithDifferentSchema(_mapper);
                if (currentDatabaseObject.ObjectType == MysqlObjectTypes.OTForeignKey)
                    return currentDatabaseObject.AsForeignKey().WithDifferentSchema(_mapper);
                
                var mappedName = _mapper.MapNameFromSourceToTarget(schemaName);
                return currentDatabaseObject with
                {
                    FullName = currentDatabaseObject.FullName.ReplaceFirst(mappedName)
                };
            }

            // Source objects in schemas the mapping does not name are removed from the model.
            return null;
        }
    }
}

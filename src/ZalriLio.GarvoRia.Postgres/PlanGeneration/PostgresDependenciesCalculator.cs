/*
 * Builds, for each object in a Postgres database model, the list of objects that must be created
 * before it, and returns them in one Dependencies map keyed by object reference.
 * CalculateDependenciesFor first runs PreprocessDatabase once to index the model into name-keyed
 * lookups. It then walks every object, adds its schema and extension dependencies, and dispatches
 * on object type to a per-type method that writes into the shared map. Those methods read type
 * names, collations, defaults and SQL text, and lex that text. They either parse it as a type name
 * or scrape it for dotted identifier chains, and a candidate name becomes a dependency only if it
 * hits one of the lookups.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;
using Index = ZalriLio.GarvoRia.Postgres.Model.Index;

namespace ZalriLio.GarvoRia.Postgres.PlanGeneration;

/// <summary>
/// The class has no fields, so each call works only from the Database passed in and its
/// preprocessed lookups.
/// </summary>
public class PostgresDependenciesCalculator : IDependenciesCalculator
{
    /// <summary>
    /// The if/continue chain gives each object at most one type-specific pass. Types not named
    /// here, such as schemas, enums and collations, get only their schema and extension
    /// dependencies.
    /// </summary>
    public IDependencies CalculateDependenciesFor(Database database)
    {
        var result = new Dependencies();
        // Preprocessing must run before the loop, because every per-type method resolves names
        // through these lookups rather than scanning database.Objects again.
        var preprocessed = PreprocessDatabase(database);

        foreach (DatabaseObject databaseObject in database.Objects)
        {
            // This and the next call run for every object, foreign keys included, before the
            // type-specific pass.
            MakeSchemaObjectsDependOnTheirSchema(databaseObject, result);
            MakeSchemaObjectsDependOnAllExtensions(databaseObject, preprocessed, result);

            if (databaseObject.ObjectType == PostgresObjectTypes.OTForeignKey)
            {
                // Foreign key dependencies are recorded under the foreign key's own reference, not
                // under its table's.
                AddForeignKeyDependencies(result, databaseObject.AsForeignKey(), preprocessed.TablesLookup, preprocessed.IndexesByTable);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTTable)
            {
                AddTableDependencies(databaseObject.AsTable(), result, preprocessed.UdtsLookup, preprocessed.ThingsDefaultCanUse,
                    preprocessed.CollationsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTFunction)
            {
                AddFunctionDependencies(result, databaseObject.AsFunction(), preprocessed.UdtsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTProcedure)
            {
                AddProcedureDependencies(result, databaseObject.AsProcedure(), preprocessed.UdtsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTIndex)
            {
                AddIndexDependencies(result, databaseObject.AsIndex(), preprocessed.PossibleIndexTargets, preprocessed.PossibleExpressionTargets, preprocessed.CollationsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTSequence)
            {
                AddSequenceDependencies(result, databaseObject.AsSequence());
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTAggregate)
            {
                AddAggregateDependencies(result, databaseObject.AsAggregate());
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTView)
            {
                AddViewDependencies(result, databaseObject.AsView(), preprocessed.ThingsViewsCanQuery);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTTrigger)
            {
                AddTriggerDependencies(result, databaseObject.AsTrigger(), preprocessed.ThingsTriggerWhenClausesCanReference, preprocessed.TablesAndViewsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTExtension)
            {
                AddExtensionDependencies(result, databaseObject.AsExtension());
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTCompositeType)
            {
                AddCompositeTypeDependencies(result, databaseObject.AsCompositeType(), preprocessed.UdtsLookup, preprocessed.CollationsLookup);
                continue;
            }

            if (databaseObject.ObjectType == PostgresObjectTypes.OTDomain)
            {
                AddDomainTypeDependencies(result, databaseObject.AsDomain(), preprocessed.UdtsLookup, preprocessed.CollationsLookup);
            }
        }

        return result;
    }

    /// <summary>
    /// Every object other than a schema or extension depends on every extension in the model,
    /// whether or not it uses it. Leaving schemas and extensions out keeps extensions, which are
    /// placed after their schema, from forming a cycle with schemas or with each other.
    /// </summary>
    private static void MakeSchemaObjectsDependOnAllExtensions(DatabaseObject obj, PreprocessResult preprocessed, Dependencies result)
    {
        if (obj.ObjectType != PostgresObjectTypes.OTSchema && obj.ObjectType != PostgresObjectTypes.OTExtension)
        {
            foreach (DatabaseObject extension in preprocessed.Extensions)
            {
                result[obj.FullName].Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, extension.FullName));
            }
        }
    }

    private static void MakeSchemaObjectsDependOnTheirSchema(DatabaseObject obj, Dependencies result)
    {
        // A one-part name yields no schema reference, so a schema is never made to depend on
        // itself.
        if (TryGetSchemaRefFromObjectRef(obj.FullName, out ObjectReference? schemaReference))
        {
            result[obj.FullName].Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, schemaReference));
        }
    }

    /// <summary>
    /// The lookups built with a Count() == 1 filter drop any name shared by several objects, so an
    /// ambiguous name resolves to nothing. UdtsLookup, IndexesByTable and CollationsLookup are not
    /// filtered that way.
    /// </summary>
    private record PreprocessResult(Dictionary<ObjectName, DatabaseObject[]> UdtsLookup,
        Dictionary<string, ObjectReference> ThingsDefaultCanUse, Dictionary<ObjectName, Table> TablesLookup,
        Dictionary<ObjectName, Index[]> IndexesByTable, Dictionary<ObjectName, DatabaseObject> ThingsViewsCanQuery,
        Dictionary<ObjectName, DatabaseObject> ThingsTriggerWhenClausesCanReference, Dictionary<ObjectName, DatabaseObject> PossibleIndexTargets,
        Dictionary<ObjectName, ObjectReference> PossibleExpressionTargets, DatabaseObject[] Extensions,
        Dictionary<ObjectName, DatabaseObject> TablesAndViewsLookup, Dictionary<ObjectName, DatabaseObject> CollationsLookup);

    private static PreprocessResult PreprocessDatabase(Database database)
    {
        // Tables and views are included because in Postgres a table or view also defines a row
        // type that columns and arguments can name.
        ObjectType[] udtObjectTypes =
        [
            PostgresObjectTypes.OTDomain, PostgresObjectTypes.OTEnum, PostgresObjectTypes.OTCompositeType,
            PostgresObjectTypes.OTTable, PostgresObjectTypes.OTView
        ];

        // Grouped but not filtered, so an ambiguous type name stays in the lookup and makes
        // ResolveUdtName throw instead of silently resolving to nothing.
        Dictionary<ObjectName, DatabaseObject[]> udtsLookup = database.Objects.Where(x => udtObjectTypes.Contains(x.ObjectType))
            .GroupBy(x => x.FullName.Single()).ToDictionary(x => x.Key, x => x.ToArray());
        // Keys are the escaped sequence name as plain text, because AddTableDependencies searches
        // a column default's raw text for them. Sequences that share a full reference are dropped.
        Dictionary<string, ObjectReference> thingsDefaultCanUse = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTSequence).GroupBy(x => x.FullName).Where(x => x.Count() == 1)
            .ToDictionary(x => PostgresNameEscaping.Escaped(x.Key.Single(), false), x => x.Single().FullName);
        Dictionary<ObjectName, Table> tablesLookup = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTTable).GroupBy(x => x.FullName.Single())
            .Where(x => x.Count() == 1).ToDictionary(x => x.Key, x => x.Single().AsTable());
        Dictionary<ObjectName, DatabaseObject> tablesAndViewsLookup = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTTable || x.ObjectType == PostgresObjectTypes.OTView)
            .GroupBy(x => x.FullName.Single()).Where(x => x.Count() == 1).ToDictionary(x => x.Key, x => x.Single());
        // Indexes are grouped by the name of the table they sit on, so AddForeignKeyDependencies
        // can find the unique indexes of a referenced table.
        Dictionary<ObjectName, Index[]> indexesByTable = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTIndex).Select(x => x.AsIndex()).GroupBy(x => x.Table)
            .ToDictionary(group => group.Key, group => group.ToArray());

        ObjectType[] typesViewsCanQuery = [PostgresObjectTypes.OTTable, PostgresObjectTypes.OTFunction, PostgresObjectTypes.OTAggregate, PostgresObjectTypes.OTView];
        // Functions and aggregates are keyed by their name without the argument list, because text
        // scraping only yields bare dotted names. Overloads then share a key and are dropped by
        // the Count() == 1 filter.
        Dictionary<ObjectName, DatabaseObject> thingsViewsCanQuery = database.Objects.Where(x => typesViewsCanQuery.Contains(x.ObjectType)).GroupBy(x => RemoveArguments(x.FullName.ObjectType,
                x.FullName.Single()))
            .Where(x => x.Count() == 1)
            .ToDictionary(x => x.Key, x => x.Single());
        // This lookup fills the ThingsTriggerWhenClausesCanReference slot, so trigger WHEN clauses
        // resolve only against uniquely named functions.
        Dictionary<ObjectName, DatabaseObject> functionsLookup = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTFunction).GroupBy(x =>
                RemoveArguments(x.FullName.ObjectType,
                    x.FullName.Single()))
            .Where(x => x.Count() == 1).ToDictionary(x => x.Key, x => x.Single());
        // && binds tighter than ||, so this selects every table plus only those views that are
        // materialized.
        Dictionary<ObjectName, DatabaseObject> possibleIndexTargets =
            database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTTable || x.ObjectType == PostgresObjectTypes.OTView && x.AsView().IsMaterialized).GroupBy(x => x.FullName.Single())
                .Where(x => x.Count() == 1).ToDictionary(x => x.Key, x => x.Single());
        // Grouped the same way as functionsLookup but storing the reference, which
        // AddIndexDependencies uses to tie index expressions to the functions they call.
        Dictionary<ObjectName, ObjectReference> possibleExpressionTargets =
            database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTFunction).GroupBy(x => RemoveArguments(x.FullName.ObjectType,
                    x.FullName.Single()))
                .Where(x => x.Count() == 1).ToDictionary(x => x.Key, x => x.Single().FullName);
        DatabaseObject[] extensions = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTExtension).ToArray();
        // No uniqueness filter here: ToDictionary throws ArgumentException if two collations share
        // a full name.
        Dictionary<ObjectName, DatabaseObject> collationsLookup = database.Objects.Where(x => x.ObjectType == PostgresObjectTypes.OTCollation).ToDictionary(x => x.FullName.Single(), x => x);
        // The record's parameters are positional, and several share the same dictionary type, so a
        // swapped argument would still compile; the order here must follow the record's
        // declaration.
        return new PreprocessResult(udtsLookup, thingsDefaultCanUse, tablesLookup, indexesByTable, thingsViewsCanQuery, functionsLookup, possibleIndexTargets,
            possibleExpressionTargets, extensions, tablesAndViewsLookup, collationsLookup);
    }

    /// <summary>
    /// Only function and aggregate names carry an argument list, so every other type is returned
    /// unchanged and keeps its full name as its key.
    /// </summary>
    private static ObjectName RemoveArguments(ObjectType type, ObjectName name)
    {
        if (type == PostgresObjectTypes.OTFunction || type == PostgresObjectTypes.OTAggregate)
        {
            (ObjectName nameWithoutArguments, _) = PostgresFunctionNameManipulation.SplitFunctionName(name);
            return nameWithoutArguments;
        }

        return name;
    }

    private static bool TryGetSchemaRefFromObjectRef(ObjectReference possibleSchemaObject, [NotNullWhen(true)] out ObjectReference? schemaReference)
    {
        // All schema objects will have more than one part, as all objects will have at least a schema name and the object name
        string[] nameParts = possibleSchemaObject.First().Parts;
        // Example: parts ["public", "orders"] give a schema reference named ["public"], using only
        // the first part.
        if (nameParts.Length > 1)
        {
            schemaReference = new ObjectReference(PostgresObjectTypes.OTSchema, new ObjectName([nameParts.First()]));
            return true;
        }

        schemaReference = null;
        return false;
    }

    private static void AddForeignKeyDependencies(Dependencies result, ForeignKey fk, Dictionary<ObjectName, Table> tablesLookup, Dictionary<ObjectName, Index[]> indexesByTable)
    {
        List<Dependency> depList = result[fk.Reference];

        // The constraint depends on each referencing column of its own table and on each
        // referenced column of the target table, so both sides exist before it is created.
        depList.AddRange(fk.Columns.Select(referencingColumn => new Dependency(DependencyType.RequiresToBeCreatedBeforehand,
            new ObjectReference(PostgresObjectTypes.OTTable, fk.Table).SubObject("column", referencingColumn))));
        depList.AddRange(fk.ReferencedColumns.Select(referencedColumn => new Dependency(DependencyType.RequiresToBeCreatedBeforehand,
            new ObjectReference(PostgresObjectTypes.OTTable, fk.ReferencedTable).SubObject("column", referencedColumn))));

        // Get the primary key or unique index of the referenced table, so we don't attempt to create the FK before one or the other is available
        if (tablesLookup.TryGetValue(fk.ReferencedTable, out Table? referencedTable))
        {
            // A referenced table missing from tablesLookup, because it is absent or its name is
            // ambiguous, adds no primary key dependency.
            if (referencedTable.PrimaryKey is not null)
            {
                depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, referencedTable.PrimaryKey.Reference));
            }
        }

        if (indexesByTable.TryGetValue(fk.ReferencedTable, out Index[]? referencedTableIndexes))
        {
            // Every unique index that covers the referenced columns is added, not just the first.
            // A table with no entry in indexesByTable adds nothing here.
            foreach (Index index in referencedTableIndexes.Where(x => x.IsUnique && ColumnsCover(x.Columns, fk.ReferencedColumns)))
            {
                depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, index.Reference));
            }
        }
    }

    /// <summary>
    /// Returns true when each foreign key column name appears among the index column definitions;
    /// extra index columns and column order are ignored. Example: FK columns (a, b) against a
    /// unique index on (b, a, c) leaves an empty Except, so the index covers them. The comparison
    /// is on raw text, so an index column written as an expression or quoted differently does not
    /// match. An empty FK column list is always covered.
    /// </summary>
    private static bool ColumnsCover(IReadOnlyCollection<Index.Column> indexColumns, IReadOnlyCollection<ObjectName> desiredFkColumns)
    {
        // Parts.Single() throws if a foreign key column name has more than one part.
        IEnumerable<string> normalisedFkColumns = desiredFkColumns.Select(x => x.Parts.Single());
        IEnumerable<string> normalizedIndexColumns = indexColumns.Select(x => x.Definition);
        return !normalisedFkColumns.Except(normalizedIndexColumns).Any();
    }

    private static void AddCompositeTypeDependencies(Dependencies result, CompositeType type, Dictionary<ObjectName, DatabaseObject[]> udtsLookup, Dictionary<ObjectName, DatabaseObject> preprocessedCollationsLookup)
    {
        foreach (CompositeTypeField field in type.Fields)
        {
            // Each field gets its own dependency list, keyed by the field's reference rather than
            // the composite type's.
            List<Dependency> depList = result[field.Reference];

            // Only the parsed BaseType is looked up among the UDTs, so a field of a built-in type
            // adds nothing.
            TypeName parsedType = PostgresTypeNameParser.Parse(field.FormattedType);
            MaybeAddUdtDependency(depList, parsedType.BaseType, udtsLookup);

            if (field.FormattedCollation is not null)
            {
                // The collation text is lexed and read as one object name. It must equal a
                // collation's full name in the model, and a name not in the model adds no
                // dependency.
                ObjectName collationName = new PostgresTokenConsumer(PostgresLexing.Lex(field.FormattedCollation)).ConsumeObjectName();
                if(preprocessedCollationsLookup.TryGetValue(collationName, out DatabaseObject? collationObject))
                {
                    depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, collationObject.FullName));
                }
            }
        }
    }

    private static void AddDomainTypeDependencies(Dependencies result, Domain domain, Dictionary<ObjectName, DatabaseObject[]> udtsLookup, Dictionary<ObjectName, DatabaseObject> collations)
    {
        // Same pattern as composite type fields, but one list is kept for the whole domain.
        List<Dependency> depList = result[domain.Reference];

        TypeName typeName = PostgresTypeNameParser.Parse(domain.FormattedType);
        MaybeAddUdtDependency(depList, typeName.BaseType, udtsLookup);

        if (domain.FormattedCollation is not null)
        {
            ObjectName collationName = new PostgresTokenConsumer(PostgresLexing.Lex(domain.FormattedCollation)).ConsumeObjectName();
            if(collations.TryGetValue(collationName, out DatabaseObject? collationObject))
            {
                depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, collationObject.FullName));
            }
        }
    }

    private static void AddTableDependencies(Table table, Dependencies result, Dictionary<ObjectName, DatabaseObject[]> udtsLookup, Dictionary<string, ObjectReference> thingsDefaultCanUse,
        Dictionary<ObjectName, DatabaseObject> preprocessedCollationsLookup)
    {
        // PartitionInfo is dereferenced with ! on the premise that IsPartition means it is set.
        // The partition is then created after its parent table.
        if (table.IsPartition)
        {
            result[table.Reference].Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, table.PartitionInfo!.ParentReference));
        }

        ObjectReference parentReference = table.Reference;

        // Make the primary key, if it exists, depend on its columns
        if (table.PrimaryKey is not null)
        {
            // The primary key's list receives one column sub-object of the table for each of its
            // column names.
            List<Dependency>? pkDepList = result[table.PrimaryKey.Reference];
            foreach (ObjectName column in table.PrimaryKey.ColumnNames)
            {
                pkDepList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, parentReference.SubObject("column", column)));
            }
        }

        foreach (TableColumn column in table.Columns)
        {
            // Type, default and collation dependencies go under the column's own reference, not
            // the table's.
            List<Dependency> colDepList = result[column.Reference];

            TypeName columnType = PostgresTypeNameParser.Parse(column.FormattedType);
            MaybeAddUdtDependency(colDepList, columnType.BaseType, udtsLookup);

            string? columnDefault = column.Default;
            if (columnDefault is not null)
            {
                // This is a substring test against every uniquely named sequence. Any default
                // whose text contains a sequence's escaped name depends on that sequence, and one
                // default can add several.
                foreach ((string possibleSequenceReference, ObjectReference pgSequenceReference) in thingsDefaultCanUse)
                {
                    if (columnDefault.Contains(possibleSequenceReference))
                    {
                        colDepList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, pgSequenceReference));
                    }
                }
            }

            if (column.FormattedCollation is not null)
            {
                ObjectName collationName = new PostgresTokenConsumer(PostgresLexing.Lex(column.FormattedCollation)).ConsumeObjectName();
                if(preprocessedCollationsLookup.TryGetValue(collationName, out DatabaseObject? collationObject))
                {
                    colDepList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, collationObject.FullName));
                }
            }
        }
    }

    private static void AddFunctionDependencies(Dependencies result, Function function, Dictionary<ObjectName, DatabaseObject[]> udtsLookup)
    {
        List<Dependency> depList = result[function.Reference];

        // The return type is scraped rather than parsed, so every dotted name found in it is
        // checked against the UDTs and may add its own dependency.
        foreach (ObjectName possibleName in ScrapeForThingsThatLookLikeObjectNames(PostgresLexing.Lex(function.ReturnType)))
        {
            MaybeAddUdtDependency(depList, possibleName, udtsLookup);
        }

        foreach (Function.Argument argument in function.Arguments)
        {
            MaybeAddUdtDependency(depList, PostgresTypeNameParser.Parse(argument.FormattedType).BaseType, udtsLookup);
        }
    }

    private static void AddProcedureDependencies(Dependencies result, Procedure procedure, Dictionary<ObjectName, DatabaseObject[]> udtsLookup)
    {
        List<Dependency> depList = result[procedure.Reference];

        // Only argument types are checked here; no return type is read for a procedure.
        foreach (Procedure.Argument argument in procedure.Arguments)
        {
            MaybeAddUdtDependency(depList, PostgresTypeNameParser.Parse(argument.FormattedType).BaseType, udtsLookup);
        }
    }

    private static void AddIndexDependencies(Dependencies result, Index index, Dictionary<ObjectName, DatabaseObject> possibleIndexTargets,
        Dictionary<ObjectName, ObjectReference> possibleExpressionTargets, Dictionary<ObjectName, DatabaseObject> collations)
    {
        List<Dependency> depList = result[index.Reference];

        // GetValueOrDefault yields null when the indexed name is not a uniquely named table or
        // materialized view. Column dependencies are then skipped, but function references in
        // expressions are still added.
        DatabaseObject? parentObject = possibleIndexTargets.GetValueOrDefault(index.Table);
        ObjectName[] possibleColumns = [];
        if (parentObject is not null)
        {
            possibleColumns = GetColumns(parentObject);
        }

        foreach (Index.Column column in index.Columns)
        {
            // A column definition may be a plain column or an expression. Each scraped name is
            // tried both as an argument-less function name and as a column of the parent, and it
            // can match both.
            foreach (ObjectName possibleName in ScrapeForThingsThatLookLikeObjectNames(PostgresLexing.Lex(column.Definition)))
            {
                if (possibleExpressionTargets.TryGetValue(possibleName, out ObjectReference? expressionTarget))
                {
                    depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, expressionTarget));
                }

                if (parentObject is not null && possibleColumns.Contains(possibleName))
                {
                    depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, parentObject.FullName.SubObject("column", possibleName)));
                }
            }

            // Index column collations resolve the same way as table column collations, through the
            // exact full name.
            if (column.FormattedCollation is not null)
            {
                ObjectName collationName = new PostgresTokenConsumer(PostgresLexing.Lex(column.FormattedCollation)).ConsumeObjectName();
                if(collations.TryGetValue(collationName, out DatabaseObject? collationObject))
                {
                    depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, collationObject.FullName));
                }
            }
        }
    }

    /// <summary>
    /// Reached only with objects from possibleIndexTargets, which holds tables and materialized
    /// views. Any other type throws.
    /// </summary>
    private static ObjectName[] GetColumns(DatabaseObject parentObject)
    {
        if (parentObject.ObjectType == PostgresObjectTypes.OTTable)
        {
            return parentObject.AsTable().Columns.Select(x => x.Name).ToArray();
        }

        if (parentObject.ObjectType == PostgresObjectTypes.OTView)
        {
            return parentObject.AsView().Columns.Select(x => x.Name).ToArray();
        }

        throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Could not get columns from object of type {parentObject.ObjectType}"));
    }


    private static void AddSequenceDependencies(Dependencies result, Sequence sequence)
    {
        // The owning reference is added exactly as stored; the sequence's existing comment calls
        // it a table.
        List<Dependency> depList = result[sequence.Reference];
        // If this sequence is owned by a table and a column, create a dependency on that table
        if (sequence.OwnedBy is not null)
        {
            depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, sequence.OwnedBy));
        }
    }

    /// <summary>
    /// The aggregate depends on its transition function by full signature. Example: an aggregate
    /// taking (integer) with SType bigint and SFunc s.step gives a name built from "s", "step" and
    /// the types [bigint, integer].
    /// </summary>
    private static void AddAggregateDependencies(Dependencies result, Aggregate aggregate)
    {
        List<Dependency> depList = result[aggregate.Reference];
        ObjectName transitionFunctionName = aggregate.SFunc;
        TypeName sType = new(aggregate.SType, "");
        (_, TypeName[] inputTypes) = PostgresFunctionNameManipulation.SplitFunctionName(aggregate.NameIncludingArguments);
        // The state type comes first because a Postgres transition function takes the state value,
        // then the aggregate's inputs.
        TypeName[] orderedTypes = [sType, .. inputTypes];
        // A pg_catalog transition function is stored unqualified (TypeModelUtils.StringifyType)
        // and is never part of the model, so there is nothing to depend on.
        if (transitionFunctionName.Parts.Length == 1)
            return;
        // Otherwise the name must have exactly two parts, schema and function, so it can be
        // reassembled with the argument list.
        RgcAssertions.FailIf(transitionFunctionName.Parts.Length != 2, SensitiveString.From($"Expected transition function name to have two parts, but got {transitionFunctionName}. Please contact support."));

        // Parts[0] and Parts[1] are safe to index only because the check above rejects every
        // length other than two.
        ObjectName nameIncludingArguments = PostgresFunctionNameManipulation.AssembleFunctionName(transitionFunctionName.Parts[0], transitionFunctionName.Parts[1], orderedTypes);
        ObjectReference transitionFunctionReference = new(PostgresObjectTypes.OTFunction, nameIncludingArguments);
        depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, transitionFunctionReference));
    }


    private static void AddViewDependencies(Dependencies result, View view, Dictionary<ObjectName, DatabaseObject> thingsViewsCanQuery)
    {
        List<Dependency> depList = result[view.Reference];

        // View SQL text is scraped for dotted names, and only names that hit thingsViewsCanQuery
        // count. Function and aggregate hits match by their name without arguments. Names are not
        // deduplicated, so a name used twice adds its dependency twice.
        foreach (ObjectName name in ScrapeForThingsThatLookLikeObjectNames(PostgresLexing.Lex(view.Text)))
        {
            if (thingsViewsCanQuery.TryGetValue(name, out DatabaseObject? reference))
            {
                // If the view references a table, then we only want the view ordered after the columns that are referenced, rather than the table object
                if (reference.ObjectType == PostgresObjectTypes.OTTable)
                {
                    // The table's "columns" property is read generically as a list of objects, and
                    // every column in it is added, whether or not the view's text names it.
                    IReadOnlyList<DatabaseObject> databaseObjects = reference[(PropertyName)"columns"].AsDatabaseObjectList();
                    foreach (DatabaseObject databaseObject in databaseObjects)
                    {
                        depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, databaseObject.FullName));
                    }

                    continue;
                }

                // Views, functions and aggregates are depended on as whole objects.
                depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, reference.FullName));
            }
        }
    }

    private static void AddTriggerDependencies(Dependencies result, Trigger trigger, Dictionary<ObjectName, DatabaseObject> thingsTriggerWhenClausesCanReference, IReadOnlyDictionary<ObjectName, DatabaseObject> tablesAndViews)
    {
        List<Dependency> dependencyList = result[trigger.Reference];

        // Create the trigger after the table or view it refers to
        if (tablesAndViews.TryGetValue(trigger.TableOrViewName, out DatabaseObject? reference))
        {
            dependencyList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, reference.FullName));
        }

        // Create the trigger after the function it points to
        if (trigger.FunctionReference.AsBigObjectName().Parts.Length > 1)
        {
            dependencyList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, trigger.FunctionReference));
        }

        // Create the trigger after the functions referenced in the trigger condition
        if (trigger.WhenCondition is not null)
        {
            // WHEN clause names are matched only against functions keyed without arguments, so
            // columns and operators in the condition add nothing.
            foreach (ObjectName name in ScrapeForThingsThatLookLikeObjectNames(PostgresLexing.Lex(trigger.WhenCondition)))
            {
                if (thingsTriggerWhenClausesCanReference.TryGetValue(name, out DatabaseObject? value))
                {
                    dependencyList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, value.FullName));
                }
            }
        }
    }

    private void AddExtensionDependencies(Dependencies result, Extension extension)
    {
        List<Dependency> depList = result[extension.Reference];

        // The extension is created after the schema it is installed into. It is not made to depend
        // on other extensions, since MakeSchemaObjectsDependOnAllExtensions excludes it.
        ObjectReference schemaRef = new(PostgresObjectTypes.OTSchema, extension.Schema);
        depList.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, schemaRef));
    }

    private static void MaybeAddUdtDependency(ICollection<Dependency> dependencies, ObjectName objectName, Dictionary<ObjectName, DatabaseObject[]> udtsLookup)
    {
        // Example: a column of type integer finds no entry and adds nothing, while a name matching
        // one enum adds that enum.
        ObjectReference? resolvedObjectName = ResolveUdtName(objectName, udtsLookup);

        if (resolvedObjectName is not null)
        {
            dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, resolvedObjectName));
        }
    }

    private static ObjectReference? ResolveUdtName(ObjectName typeName, Dictionary<ObjectName, DatabaseObject[]> udtsLookup)
    {
        // Returns null when no UDT has this name, and throws when several do, for example a table
        // and a composite type sharing one full name.
        if (udtsLookup.TryGetValue(typeName, out DatabaseObject[]? udts))
        {
            if (udts.Length != 1)
            {
                throw RgcAssertions.UnhandledException(SensitiveString.From($"Expected exactly one UDT in the model to match name {typeName}, but found {SensitiveString.KnownSafe(udts.Length)}"));
            }

            return udts[0].FullName;
        }

        return null;
    }

    /// <summary>
    /// Collects every chain of identifiers joined by dots, one name per chain. Example: tokens
    /// public . users . id = 1 give ["public", "users", "id"], and the = ends the chain. Tokens
    /// outside chains are skipped.
    /// </summary>
    private static IReadOnlyCollection<ObjectName> ScrapeForThingsThatLookLikeObjectNames(PostgresLexing.Token[] tokens)
    {
        List<ObjectName> names = [];
        List<string> genericNameParts = [];
        for (int i = 0; i < tokens.Length; i++)
        {
            if (tokens[i].Type != PostgresLexing.TokenType.Identifier)
            {
                continue;
            }

            // The list is reused across chains, so it is cleared here and copied with ToArray
            // below before the next chain.
            genericNameParts.Clear();
            while (true)
            {
                genericNameParts.Add(tokens[i].Value.ToString());
                i++;
                if (i >= tokens.Length || tokens[i].Type != PostgresLexing.TokenType.Dot)
                {
                    break;
                }

                // Steps past the dot so the next identifier is appended to the same chain.
                i++;
            }

            // Steps back so the for loop's increment lands on the token that ended the chain,
            // instead of skipping it.
            i--;
            names.Add(new ObjectName(genericNameParts.ToArray()));
        }

        return names;
    }
}

/*
 * Works out which database objects must be created before which others in a MySQL schema model,
 * and returns them as a dependency map keyed by each object's reference. CalculateDependenciesFor
 * first builds name-keyed lookups of tables, tables-or-views and indexes per table with
 * PreprocessDatabase. It then walks every object once and sends each foreign key, index, table,
 * view and trigger to its own Add method along with the lookups it needs. Each Add method appends
 * RequiresToBeCreatedBeforehand entries to the list that the shared result holds for the object
 * being handled.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Mysql.Lexing;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql;

public class MysqlDependenciesCalculator : IDependenciesCalculator
{
    /// <summary>
    /// Objects of any other type still get the database dependency below but nothing more.
    /// </summary>
    public IDependencies CalculateDependenciesFor(Database database)
    {
        var result = new Dependencies();

        var preprocessResult = PreprocessDatabase(database);

        foreach (var maybeObject in database.Objects)
        {
            // A name with more than one part, such as `shop`.`orders`, makes the object depend on
            // its database, `shop`.
            if (TryGetDatabaseRefFromObjectRef(maybeObject.FullName, out var databaseReference))
                result[maybeObject.FullName].Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, databaseReference));
            if (maybeObject.ObjectType == MysqlObjectTypes.OTForeignKey)
            {
                AddForeignKeyDependencies(result, maybeObject.AsForeignKey(), preprocessResult.TableLookup,
                    preprocessResult.IndexesByTable);
            }
            else if (maybeObject.ObjectType == MysqlObjectTypes.OTIndex)
            {
                AddIndexDependencies(result, maybeObject.AsIndex(), preprocessResult.PossibleIndexTargets);
            }
            else if (maybeObject.ObjectType == MysqlObjectTypes.OTTable)
            {
                AddTableDependencies(result, maybeObject.AsTable());
            }
            else if (maybeObject.ObjectType == MysqlObjectTypes.OTView)
            {
                AddViewDependencies(result, maybeObject.AsView(), preprocessResult.PossibleViewTargets);
            }
            else if (maybeObject.ObjectType == MysqlObjectTypes.OTTrigger)
            {
                AddTriggerDependencies(result, maybeObject.AsTrigger(), preprocessResult.TableLookup);
            }
        }

        return result;
    }
        
    /// <summary>
    /// A trigger depends on its table and, when that table is in the lookup, on every one of the
    /// table's columns as well.
    /// </summary>
    private void AddTriggerDependencies(Dependencies result, Trigger trigger,
        IReadOnlyDictionary<ObjectName, Table> tableLookup)
    {
        var dependencies = result[trigger.Reference];
        dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand,
            new ObjectReference(MysqlObjectTypes.OTTable, trigger.Table)));

        // If the table name is missing from the lookup, or is ambiguous and so was dropped from
        // it, only the table-level dependency is kept.
        if (tableLookup.TryGetValue(trigger.Table, out var table))
        {
            foreach (var column in table.Columns)
            {
                dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand,
                    new ObjectReference(MysqlObjectTypes.OTTable, trigger.Table).SubObject(MysqlObjectTypes.OTColumn,
                        column.Name)));
            }
        }
    }

    /// <summary>
    /// A foreign key needs its columns on both tables, the referenced table's primary key, and any
    /// index on either table that shares a column with the key.
    /// </summary>
    private void AddForeignKeyDependencies(Dependencies result, ForeignKey foreignKey,
        Dictionary<ObjectName, Table> tablesLookup, Dictionary<ObjectName, MysqlIndex[]> indexesByTable
    )
    {
        var dependencies = result[foreignKey.Reference];
        // Each column becomes a column sub-object of the table that owns it, so
        // `orders`.`customer_id` becomes a reference to that column on `orders`.
        dependencies.AddRange(foreignKey.ReferencingColumns.Select(referencingColumn => new Dependency(
            DependencyType.RequiresToBeCreatedBeforehand,
            new ObjectReference(MysqlObjectTypes.OTTable, foreignKey.ReferencingTable)
                .SubObject("column", referencingColumn)))
        );
        dependencies.AddRange(foreignKey.ReferencedColumns.Select(referencedColumn => new Dependency(
            DependencyType.RequiresToBeCreatedBeforehand,
            new ObjectReference(MysqlObjectTypes.OTTable, foreignKey.ReferencedTable)
                .SubObject("column", referencedColumn)))
        );


        // Add the primary key on the referenced table as a depedency (required to create the FK)
        if (tablesLookup.TryGetValue(foreignKey.ReferencedTable, out var referencedTable))
        {
            var primaryKey = referencedTable.PrimaryKey;
            if (primaryKey is not null)
            {
                dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, primaryKey.Reference));
            }
        }

        // Add any indexes that cover the referenced columns, of all types
        if (indexesByTable.TryGetValue(foreignKey.ReferencedTable, out var referencedIndexes))
        {
            // The indexes come from PreprocessDatabase's grouping by TableName, so only indexes
            // whose table name equals the key's referenced table are checked here.
            var referencedIndexesWithReferencedColumns = referencedIndexes
                .Where(x => ColumnsCover(x.Columns, foreignKey.ReferencedColumns.ToArray()));
            foreach (var referencedIndex in referencedIndexesWithReferencedColumns)
            {
                dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, referencedIndex.Reference));
            }
        }

        // Add any indexes on the referencing table that cover the columns, of all types
        if (indexesByTable.TryGetValue(foreignKey.ReferencingTable, out var referencingIndexes))
        {
            var referencingIndexesWithReferencingColumns = referencingIndexes
                .Where(x => ColumnsCover(x.Columns, foreignKey.ReferencingColumns.ToArray()));
            foreach (var referencingIndex in referencingIndexesWithReferencingColumns)
            {
                dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, referencingIndex.Reference));
            }
        }
    }

    /// <summary>
    /// Matches index parts to key columns by text, comparing each part's formatted expression to
    /// the escaped column name.
    /// </summary>
    private static bool ColumnsCover(IReadOnlyCollection<MysqlIndex.IndexColumn> indexColumns, IReadOnlyCollection<ObjectName> desiredFkColumns)
    {
        // NB: It'd be better to rely on the column ids instead of stringly typed comparisons...
        var indexColumnNames = indexColumns.Select(x => x.FormattedExpression);
        var desiredColumnNames = desiredFkColumns.Select(x => x.Escaped());
        
        // If none of the columns in the FK are indexed, it's not a match
        var anyMatched = indexColumnNames.Intersect(desiredColumnNames).Any();
        // At least one shared name is enough: an index on (a, b) matches a key on (b) alone, and
        // also a key on (b, c).
        if (!anyMatched) return false;

        return true;
    }

    /// <summary>
    /// Only a primary key gets dependencies here, one for each of its columns; the table itself
    /// gets none in this method.
    /// </summary>
    private void AddTableDependencies(Dependencies result, Table table)
    {
        var primaryKey = table.PrimaryKey;
        if (primaryKey is not null)
        {
            result[primaryKey.Reference].AddRange(primaryKey.Columns.Select(c =>
                new Dependency(DependencyType.RequiresToBeCreatedBeforehand, primaryKey.TableReference.SubObject(MysqlObjectTypes.OTColumn,
                    c)))
            );
        }
    }

    /// <summary>
    /// Finds tables and views a view may read by scraping its SQL text for dotted identifier chains
    /// and keeping only those that match a known object name.
    /// </summary>
    private void AddViewDependencies(Dependencies result, View view, IDictionary<ObjectName, DatabaseObject> thingsViewsCanQuery)
    {
        var dependencies = result[view.Reference];
        var mightBeAReference = ScrapeForThingsThatLookLikeObjectNames(view.Text);
        foreach (var objectName in mightBeAReference)
        {
            // Scraped names that match nothing known, such as aliases or column names, are
            // ignored.
            if (thingsViewsCanQuery.TryGetValue(objectName, out var referencedThing))
            {
                if (referencedThing.ObjectType == MysqlObjectTypes.OTTable)
                {
                    // For a table, the dependencies point at each entry of its "columns" property
                    // rather than at the table itself.
                    foreach (var column in referencedThing["columns"].AsDatabaseObjectList())
                        dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, column.FullName));
                }
                else
                {
                    dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, referencedThing.FullName));
                }
            }
        }
    }

    
    // efficiently find strings that could be names (IDENTIFIER DOT?)+ in the view text:
    internal static IEnumerable<ObjectName> ScrapeForThingsThatLookLikeObjectNames(string viewText)
    {
        // The lexer is told to skip unknown strings, so text it cannot place does not stop the
        // scan.
        var lexBuffer = new LexBuffer(viewText.GetEnumerator());
        var lexer = new SqlLexer(lexBuffer, SqlLexerOptions.SkipUnknownStrings);
        var tokens = lexer.Iterate().ToArray();
        var result = new List<ObjectName>();
        var parts = new List<string>();

        for (int i = 0; i < tokens.Length; i++)
        {
            var token = tokens[i];
            // A name can only start at an IDENTIFIER token; anything else is skipped.
            if (token.Type != SqlTokenType.IDENTIFIER)
                continue; // skip
            // start name
            parts.Clear();
            // For "x.y z", the loop adds "x", steps over the dot and adds "y", then sees that z is
            // not a dot and steps back, so the outer loop's i++ lands on z and it becomes its own
            // name.
            while (i < tokens.Length)
            {
                var text = tokens[i].Text;
                if (text != null)
                {
                    parts.Add(RemoveEscaping(text));
                    i++;
                    if (i >= tokens.Length)
                        break;
                    // After a dot, the next token's text is taken whatever that token's type is.
                    if (tokens[i].Type != SqlTokenType.DOT)
                    {
                        i--; // unconsume token
                        break;
                    }

                    i++;
                }
                else
                {
                    // A token with no text ends the name without moving forward.
                    break;
                }
            }

            result.Add(new ObjectName(parts.ToArray()));
        }

        return result;
    }

    /// <summary>
    /// Strips MySQL backtick quoting from one name part and turns doubled backticks back into
    /// single ones, so `a``b` becomes a`b.
    /// </summary>
    private static string RemoveEscaping(string namePart)
    {
        var len = namePart?.Length ?? 0;
        // Null, strings shorter than two characters and strings not wrapped in backticks are
        // returned as they are.
        if (len < 2 || namePart![0] != '`' || namePart[len-1] != '`')
            return namePart;

        var withoutQuotes = namePart[1..^1];
        return withoutQuotes.Replace("``", "`");
    }

    /// <summary>
    /// An index depends on each column of its table whose name appears in any index part's
    /// expression.
    /// </summary>
    private static void AddIndexDependencies(Dependencies result, MysqlIndex index, Dictionary<ObjectName, DatabaseObject> possibleIndexTargets)
    {
        var dependencies = result[index.Reference];

        var table = possibleIndexTargets.GetValueOrDefault(index.TableName)?.AsTable();
        // If the table name is missing from the lookup or resolves to nothing, the index gets no
        // column dependencies.
        if (table is null) return;

        foreach (var col in index.Columns)
        {
            var formattedColumnText = col.FormattedExpression;
            // Expressions are scraped the same way as view text, so an expression part such as
            // LOWER(email) still yields email among the names it finds.
            var namesMaybeMentioned = ScrapeForThingsThatLookLikeObjectNames(formattedColumnText);
            foreach (var referencedColumn in table.Columns)
            {
                if (namesMaybeMentioned.Any(pn => pn == referencedColumn.Name))
                    dependencies.Add(new Dependency(DependencyType.RequiresToBeCreatedBeforehand, referencedColumn.Reference));
            }
        }
    }

    /// <summary>
    /// Builds the lookups shared by the Add methods.
    /// </summary>
    private PreprocessResult PreprocessDatabase(Database database)
    {
        // Each lookup is keyed by the single element of an object's full name, and groups with
        // more than one object are dropped, so a duplicated name finds nothing at all.
        var tableLookup = database.Objects
            .Where(x => x.ObjectType == MysqlObjectTypes.OTTable)
            .GroupBy(x => x.FullName.Single()) // This is a temporary fix
            .Where(x => x.Count() == 1)
            .ToDictionary(x => x.Key, x => x.Single());

        var possibleTargetObjects = database.Objects
            .Where(x => x.ObjectType == MysqlObjectTypes.OTTable || x.ObjectType == MysqlObjectTypes.OTView)
            .GroupBy(x => x.FullName.Single()) // This is a temporary fix
            .Where(x => x.Count() == 1)
            .ToDictionary(x => x.Key, x => x.Single());

        var tables =
            tableLookup.GroupBy(x => x.Key).Where(x => x.Count() == 1)
                .ToDictionary(x => x.Key, x => x.Single().Value.AsTable());

        // Indexes are grouped by their TableName, so every index on a table ends up in one array.
        var indexesByTable = database.Objects
            .Where(x => x.ObjectType == MysqlObjectTypes.OTIndex)
            .Select(x => x.AsIndex())
            .GroupBy(x => x.TableName)
            .ToDictionary(g => g.Key, g => g.ToArray());

        return new PreprocessResult(tableLookup, possibleTargetObjects, tables, indexesByTable);
    }

    /// <summary>
    /// Uses the parts of the reference's first element.
    /// </summary>
    private static bool TryGetDatabaseRefFromObjectRef(ObjectReference possibleMysqlDatabaseObject,
        [NotNullWhen(true)] out ObjectReference? databaseReference)
    {
        var parts = possibleMysqlDatabaseObject.First().Parts;
        // Only names with two or more parts are treated as qualified, and the first part is taken
        // as the database name.
        if (parts.Length > 1)
        {
            databaseReference = new ObjectReference(MysqlObjectTypes.OTDatabase, new ObjectName(parts.First()));
            return true;
        }

        databaseReference = null;
        return false;
    }
}

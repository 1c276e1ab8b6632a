/*
 * Typed view over a SQLite table object. Name reads its single-part full name and Columns reads
 * its "columns" list. Build creates that shape from a table name and column objects.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.SqLite.Model;

public class Table
{
    private readonly DatabaseObject underlying;

    public Table(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectName Name => underlying.FullName.Single();

    /// <summary>
    /// Builds a new array of TableColumn wrappers on each read.
    /// </summary>
    public TableColumn[] Columns => underlying["columns"].AsDatabaseObjectList().Select(x => new TableColumn(x)).ToArray();

    /// <summary>
    /// SQLite has no schemas here, so the table's name has a single part.
    /// </summary>
    public static DatabaseObject Build(string tableName, DatabaseObject[] columns)
    {
        return global::ZalriLio.GarvoRia.Model.Build.DbObject(SqLiteObjectTypes.OTTable, new ObjectName(tableName))
            .WithProperty("columns", new DatabaseObjectListProperty(new DatabaseObjectList(columns)));
    }
}

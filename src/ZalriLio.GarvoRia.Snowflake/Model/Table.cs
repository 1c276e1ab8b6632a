/*
 * Gives a typed view over a generic table object, reading its name from the full name and its
 * columns from the "columns" list property. Build creates that object shape from a schema name, a
 * table name and column objects, which is the shape the getters expect.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using System.Linq;

namespace ZalriLio.GarvoRia.Snowflake.Model;

public class Table
{
    private readonly DatabaseObject underlying;

    public Table(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    /// <summary>
    /// Single throws unless the full name has exactly one entry; for objects from Build that entry
    /// holds both schema and table name.
    /// </summary>
    public ObjectName Name => underlying.FullName.Single();

    /// <summary>
    /// Each read wraps the list anew, giving a fresh array of TableColumn views.
    /// </summary>
    public TableColumn[] Columns => underlying["columns"].AsDatabaseObjectList().Select(x => new TableColumn(x)).ToArray();

    public static DatabaseObject Build(string tableSchema, string tableName, DatabaseObject[] columns)
    {
        return global::ZalriLio.GarvoRia.Model.Build.DbObject(SnowflakeObjectTypes.OTTable, new ObjectName(tableSchema, tableName))
            .WithProperty("columns", new DatabaseObjectListProperty(new DatabaseObjectList(columns)));
    }
}

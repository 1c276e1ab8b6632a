using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model;

/// <summary>
/// Typed view over a table object, named database then table. Columns and the primary key are held
/// as child objects; an empty comment and a missing primary key are not stored.
/// </summary>
public class Table
{
    private readonly DatabaseObject _underlying;

    public Table(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    public ObjectReference Reference => _underlying.FullName;

    public ObjectName Name => _underlying.FullName.Single();

    public TableColumn[] Columns => _underlying["columns"].AsDatabaseObjectList().Select(x => new TableColumn(x)).ToArray();

    public PrimaryKey? PrimaryKey => _underlying.Properties.GetValueOrDefault("primaryKey") is { } primaryKey
        ? new PrimaryKey(primaryKey.AsDatabaseObject())
        : null;

    public string Comment => _underlying.Properties.GetValueOrDefault("comment")?.AsString() ?? "";

    public static DatabaseObject Build(string dbName, string tableName, DatabaseObject[] columns, DatabaseObject? primaryKey, string? comment) =>
        ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTTable, new ObjectName(dbName, tableName))
            .WithCollection("columns", columns)
            .WithPropertyIfNotNull("primaryKey", primaryKey?.AsProperty())
            .WithPropertyIfNotDefault("comment", comment ?? "", "");
}

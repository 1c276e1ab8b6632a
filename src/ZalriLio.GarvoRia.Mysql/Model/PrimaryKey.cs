using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model;

/// <summary>
/// A table's primary key, held in the table's "primaryKey" property. MySQL names every primary key
/// PRIMARY, so that is its name; once the populator has qualified the references its full name is
/// table then key.
/// </summary>
public class PrimaryKey
{
    private readonly DatabaseObject _underlying;

    public PrimaryKey(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    public ObjectReference Reference => _underlying.FullName;

    public ObjectName TableName => _underlying.FullName.Split(MysqlObjectTypes.OTTable, MysqlObjectTypes.OTPrimaryKey).Item1;

    public ObjectReference TableReference => new(MysqlObjectTypes.OTTable, TableName);

    /// <summary>
    /// In key order, read back from the escaped names Build stores.
    /// </summary>
    public IEnumerable<ObjectName> Columns => _underlying[new PropertyName("columns")].AsNameArray();

    public static DatabaseObject Build(string[] columnNames) =>
        ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTPrimaryKey, new ObjectName("PRIMARY"))
            .WithArray(new PropertyName("columns"), columnNames.Select(x => new ObjectName(x).ToEscapedString().AsProperty()).ToArray());
}

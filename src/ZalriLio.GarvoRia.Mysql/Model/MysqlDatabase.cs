using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model;

/// <summary>Represents a MySQL Database object</summary>
public class MysqlDatabase
{
    private readonly DatabaseObject dbObject;

    /// <summary>
    /// Represent a MySQL Database object
    /// </summary>
    public MysqlDatabase(DatabaseObject underlying)
    {
        dbObject = underlying;
    }

    /// <summary>Database name</summary>
    public ObjectName Name => dbObject.FullName.Single();

    /// <summary>Build from MySQL Catalog info</summary>
    public static DatabaseObject Build(string name)
        => ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTDatabase, new ObjectName(name));
}

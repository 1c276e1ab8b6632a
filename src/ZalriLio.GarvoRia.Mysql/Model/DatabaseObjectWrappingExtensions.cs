/*
 * Extension methods that view a generic DatabaseObject through a MySQL-specific typed wrapper by
 * passing the object to that wrapper's constructor.
 */
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Mysql.Model;

public static class DatabaseObjectWrappingExtensions
{
    /// <summary>
    /// None of these methods checks the object's type. The scripters check ObjectType before they
    /// call them.
    /// </summary>
    public static MysqlDatabase AsDatabase(this DatabaseObject obj) => new(obj);
    public static Table AsTable(this DatabaseObject obj) => new(obj);
    public static TableColumn AsTableColumn(this DatabaseObject obj) => new(obj);
    public static MysqlIndex AsIndex(this DatabaseObject obj) => new(obj);
    public static ForeignKey AsForeignKey(this DatabaseObject obj) => new(obj);
    public static View AsView(this DatabaseObject obj) => new(obj);
    public static PrimaryKey AsPrimaryKey(this DatabaseObject obj) => new(obj);
    public static Procedure AsProcedure(this DatabaseObject obj) => new(obj);
    public static Function AsFunction(this DatabaseObject obj) => new(obj);
    public static Trigger AsTrigger(this DatabaseObject obj) => new(obj);
}

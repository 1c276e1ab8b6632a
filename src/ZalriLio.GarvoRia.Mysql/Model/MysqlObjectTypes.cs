using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Mysql.Model;

public static class MysqlObjectTypes
{
    /// <summary>
    /// These strings are the type keys stored in models, so renaming one stops existing models from
    /// matching.
    /// </summary>
    public static readonly ObjectType OTDatabase = new("database");
    public static readonly ObjectType OTForeignKey = new("foreignKey");
    public static readonly ObjectType OTFunction = new("function");
    public static readonly ObjectType OTIndex = new("index");
    public static readonly ObjectType OTProcedure = new("procedure");
    public static readonly ObjectType OTTable = new("table");
    public static readonly ObjectType OTTrigger = new("trigger");
    public static readonly ObjectType OTView = new("view");

    /// <summary>
    /// Child object kinds, held by their table, so they are left out of AllTopLevel.
    /// </summary>
    public static readonly ObjectType OTColumn = new("column");
    public static readonly ObjectType OTPrimaryKey = new("primaryKey");

    /// <summary>
    /// The populator's top-level kinds. A MySQL database plays the part of a schema.
    /// </summary>
    public static readonly ObjectTypeDescriptor[] AllTopLevel =
    {
        new(OTDatabase, "Database", isSchema: true),
        new(OTForeignKey, "Foreign key"),
        new(OTFunction, "Function"),
        new(OTIndex, "Index", "Indexes"),
        new(OTProcedure, "Procedure"),
        new(OTTable, "Table"),
        new(OTTrigger, "Trigger"),
        new(OTView, "View")
    };
}

/*
 * Defines the object types for Snowflake schemas, tables and columns, and lists only schema and
 * table as top-level descriptors.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Snowflake.Model;

public class SnowflakeObjectTypes
{
    public static readonly ObjectType OTSchema = new ObjectType("schema");
    public static readonly ObjectType OTTable = new ObjectType("table");
    /// <summary>
    /// Columns have no top-level descriptor; Table.Build stores them inside a table's "columns"
    /// list property.
    /// </summary>
    public static readonly ObjectType OTColumn = new ObjectType("column");

    public static readonly ObjectTypeDescriptor[] AllTopLevel =
    {
        new(OTSchema, "Schema", false),
        new(OTTable, "Table", false),
    };
}

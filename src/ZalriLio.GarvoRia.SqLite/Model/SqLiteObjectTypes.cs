using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.SqLite.Model;

/// <summary>
/// Tables are the only top-level type; columns live only inside a table's "columns" property.
/// </summary>
public class SqLiteObjectTypes
{
    public static readonly ObjectType OTTable = new ObjectType("table");
    public static readonly ObjectType OTColumn = new ObjectType("column");

    public static readonly ObjectTypeDescriptor[] AllTopLevel =
    {
        new(OTTable, "Table"),
    };
}

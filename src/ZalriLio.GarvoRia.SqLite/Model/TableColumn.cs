using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.SqLite.Model;

public class TableColumn
{
    private readonly DatabaseObject underlying;

    public TableColumn(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    /// <summary>
    /// Once the populator has fixed up references, a column's full name is table then column.
    /// </summary>
    public ObjectName Name => underlying.FullName.Last();

    public ObjectName TableName => underlying.FullName.First();

    /// <summary>
    /// The declared type as the parser read it, e.g. "VARCHAR" for VARCHAR(20); empty for a
    /// column declared without a type.
    /// </summary>
    public string FormattedType => underlying["type"].AsString();

    public static DatabaseObject Build(string columnName, string dataType)
    {
        return global::ZalriLio.GarvoRia.Model.Build.DbObject(SqLiteObjectTypes.OTColumn, new ObjectName(columnName))
            .WithProperty("type", dataType.AsProperty());
    }
}

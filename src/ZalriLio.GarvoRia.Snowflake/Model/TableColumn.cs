/*
 * Gives a typed view over a column object and builds one whose data type is kept as a string
 * "type" property.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Snowflake.Model;

public class TableColumn
{
    private readonly DatabaseObject underlying;

    public TableColumn(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }

    public ObjectName Name => underlying.FullName.Last();

    /// <summary>
    /// With a one-entry full name, as Build creates, First and Last return the same name.
    /// </summary>
    public ObjectName TableName => underlying.FullName.First();

    /// <summary>
    /// Returns the stored type text unchanged; CreateTableScripter writes it into DDL as is.
    /// </summary>
    public string FormattedType => underlying["type"].AsString();

    public static DatabaseObject Build(string columnName, string dataType)
    {
        return global::ZalriLio.GarvoRia.Model.Build.DbObject(SnowflakeObjectTypes.OTColumn, new ObjectName(columnName)).WithProperty("type", dataType.AsProperty());
    }
}

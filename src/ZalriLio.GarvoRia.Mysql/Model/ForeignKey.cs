/*
 * Wraps a foreign-key DatabaseObject, whose full name is schema, referencing table and key name,
 * and decodes its properties into typed values. Build goes the other way: it stores the columns
 * and the referenced table as escaped name strings. It also omits ON UPDATE and ON DELETE when
 * they equal "NO ACTION", so the getters then return null. WithDifferentSchema reads every part
 * back and calls Build with both schema names mapped through a SchemaNameMapper.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using PropertyName = ZalriLio.GarvoRia.Api.Model.Properties.PropertyName;

namespace ZalriLio.GarvoRia.Mysql.Model;

public class ForeignKey
{
    private readonly DatabaseObject _underlying;
    private const string OnUpdateDefaultValue = "NO ACTION";
    private const string OnDeleteDefaultValue = "NO ACTION";

    public ForeignKey(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    public ObjectReference Reference => _underlying.FullName;
    /// <summary>
    /// Name is the last part of the full name; for shop.orders.fk_cust it is fk_cust.
    /// ReferencingTable is every part before it, here shop.orders.
    /// </summary>
    public ObjectName Name => new(_underlying.FullName.Single().Parts.Last());
    public ObjectName ReferencingTable => new(_underlying.FullName.Single().Parts.SkipLast(1).ToArray());
    public ObjectName ReferencedTable => _underlying[new PropertyName("referencedTable")].AsObjectName();
    public IEnumerable<ObjectName> ReferencingColumns => _underlying[new PropertyName("columns")].AsNameArray();
    public IEnumerable<ObjectName> ReferencedColumns => _underlying[new PropertyName("referencedColumns")].AsNameArray();
    /// <summary>
    /// Null when no onUpdate property is stored, which Build arranges whenever the value passed to
    /// it is "NO ACTION".
    /// </summary>
    public string? OnUpdate => _underlying.Properties.GetValueOrDefault(new PropertyName("onUpdate"))?.AsString();

    public string? OnDelete => _underlying.Properties.GetValueOrDefault(new PropertyName("onDelete"))?.AsString();

    public static DatabaseObject Build(string fkName, string referencingSchema, string referencingTable, string[] referencingColumns, string referencedSchema,
        string referencedTable, string[] referencedColumns,
        string? onUpdate, string? onDelete)
    {

        return ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTForeignKey, new ObjectName(referencingSchema, referencingTable, fkName))
            .WithArray(new PropertyName("columns"), referencingColumns.Select(x => new ObjectName(x).ToEscapedString().AsProperty()).ToArray())
            .WithProperty(new PropertyName("referencedTable"), new ObjectName(referencedSchema, referencedTable).ToEscapedString().AsProperty())
            .WithArray(new PropertyName("referencedColumns"), referencedColumns.Select(x => new ObjectName(x).ToEscapedString().AsProperty()).ToArray())
            .WithPropertyIfNotDefault(new PropertyName("onUpdate"), onUpdate, OnUpdateDefaultValue)
            .WithPropertyIfNotDefault(new PropertyName("onDelete"), onDelete, OnDeleteDefaultValue);
    }
    
    /// <summary>
    /// Treats the table names as two parts and the column names as single parts. First() is the
    /// schema, which goes through the mapper, and Last() is the table. Null actions become "NO
    /// ACTION", which Build then omits again.
    /// </summary>
    public DatabaseObject WithDifferentSchema(SchemaNameMapper mapper) =>
        Build(
            Name.Parts.Single(),
            mapper.MapNameFromSourceToTarget(ReferencingTable.Parts.First()), ReferencingTable.Parts.Last(),
            ReferencingColumns.Select(x => x.Parts.Single()).ToArray(),
            mapper.MapNameFromSourceToTarget(ReferencedTable.Parts.First()), ReferencedTable.Parts.Last(),
            ReferencedColumns.Select(x => x.Parts.Single()).ToArray(),
            OnUpdate ?? OnUpdateDefaultValue, OnDelete ?? OnDeleteDefaultValue);
}

/*
 * Presents a generic database object for a primary-key constraint as typed properties: the
 * constraint name, its table and its column list, keyed for comparison by the object's full name.
 * Build creates that object, storing each column name escaped, and ColumnNames reads the same
 * columns array back.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;
public class PrimaryKey
{
    [Structural(IsKey.AsKey)]
    public ObjectReference Reference => _underlying.FullName;

    private DatabaseObject _underlying;

    public PrimaryKey(DatabaseObject underlying)
    {
        _underlying = underlying;
    }
    /// <summary>
    /// Name takes the second element of the split and TableName takes the first.
    /// </summary>
    public ObjectName Name => _underlying.FullName.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTPrimaryKey).Item2;
    public ObjectName TableName => _underlying.FullName.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTPrimaryKey).Item1;
    public IReadOnlyCollection<ObjectName> ColumnNames => _underlying["columns"].AsNameArray();

    public static DatabaseObject Build(string constraintName, string[] columnNames)
    {
        return ZalriLio.GarvoRia.Model.Build.DbObject("primaryKey", constraintName)
            .WithArray("columns", columnNames.Select(n => new ObjectName(n).ToEscapedString().AsProperty()).ToArray());
    }
}

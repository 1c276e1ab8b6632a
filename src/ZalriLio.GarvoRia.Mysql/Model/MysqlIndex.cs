/*
 * Wraps a MySQL index's DatabaseObject, whose three-part name is schema, table and index. Build
 * stores the columns as dictionaries, adds "unique" only when it is not null and adds "comment"
 * only when it is not empty. The accessors reverse this: Name takes the last name part, TableName
 * takes the rest, and a missing comment reads back as "".
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model;

/// <summary>Represents a MySQL Index object</summary>
public class MysqlIndex
{
    private DatabaseObject dbObject;

    /// <summary>
    /// Format a database object as an index definition
    /// </summary>
    public MysqlIndex(DatabaseObject underlying)
    {
        dbObject = underlying;
    }

    public ObjectReference Reference => dbObject.FullName;

    public record IndexColumn(string FormattedExpression, string Length);

    /// <summary>
    /// Each stored "name" becomes FormattedExpression. Length is null when the column was stored
    /// without one, otherwise it is the string ColumnAsProperty wrote.
    /// </summary>
    public IndexColumn[] Columns => dbObject["columns"].AsArray()
        .Select<Property, IndexColumn>(c => new(
            c.AsPropertyDictionary()["name"].AsString(),
            c.AsPropertyDictionary().GetValueOrDefault("length")?.AsString()))
        .ToArray();

    /// <summary>The name of this index</summary>
    public ObjectName Name => new ObjectName(dbObject.FullName.Single().Parts.Last());

    /// <summary>The name of the table that this index is defined upon</summary>
    public ObjectName TableName => new ObjectName(dbObject.FullName.Single().Parts.SkipLast(1).ToArray());

    /// <summary>The type of the index</summary>
    public string Type => dbObject["type"].AsString();

    /// <summary>Whether the index is unique, if recorded</summary>
    public string Unique => dbObject.Properties.GetValueOrDefault("unique")?.AsString();

    /// <summary>
    /// Turns an absent comment into "", the same value Build treats as default and does not store.
    /// </summary>
    public string Comment => dbObject.Properties.GetValueOrDefault("comment")?.AsString() ?? "";

    public record IndexColumnFromCatalog(string ColumnName, long? Length);

    /// <summary>Build from MySQL Catalog info</summary>
    public static DatabaseObject Build(string tableSchema, string tableName, string indexName, string indexType, string isUnique, string comment, IEnumerable<IndexColumnFromCatalog> indexColumns) =>
        ZalriLio.GarvoRia.Model.Build.DbObject(MysqlObjectTypes.OTIndex, new ObjectName(tableSchema, tableName, indexName))
            .WithProperty("columns", new PropertyArray(indexColumns.Select(ColumnAsProperty).ToArray()))
            .WithProperty("type", indexType.AsProperty())
            .WithPropertyIfNotNull("unique", isUnique?.AsProperty())
            .WithPropertyIfNotDefault("comment", comment, "");

    /// <summary>
    /// Converts one catalog column into a dictionary property for the "columns" array.
    /// </summary>
    private static Property ColumnAsProperty(IndexColumnFromCatalog indexColumn)
    {
        var propertyParts = new Dictionary<PropertyName, Property>() { ["name"] = indexColumn.ColumnName.AsProperty() };
        // The length is stored as a decimal string, for example 20 becomes "20". A null length
        // leaves the key out, so Columns reads it back as null.
        if (indexColumn.Length != null)
            propertyParts.Add("length", indexColumn.Length.ToString().AsProperty());
        return new PropertyBag(new PropertyDictionary(propertyParts));
    }
}

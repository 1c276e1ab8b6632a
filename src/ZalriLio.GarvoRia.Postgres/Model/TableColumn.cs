/*
 * Presents a generic database object for a table column as typed properties, and Build creates
 * that object from catalog values. Required values such as the type are read through the indexer.
 * Optional ones use GetValueOrDefault, so a property that Build never wrote comes back as null.
 */
using System;
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;

/// <summary>
/// Presentation of the database schema as Model objects ready for comparison.
/// </summary>
public class TableColumn
{
    [Structural(IsKey.AsKey)]
    public ObjectReference Reference => _underlying.FullName;

    private DatabaseObject _underlying;

    public TableColumn(DatabaseObject underlying)
    {
        _underlying = underlying;
    }
    public ObjectName Name => _underlying.FullName.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn).Item2;
    public ObjectName TableName => _underlying.FullName.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn).Item1;
    public string FormattedType => _underlying["type"].AsString();
    public string? FormattedCollation => _underlying.Properties.GetValueOrDefault("collation")?.AsString();
    public string? Null => _underlying.Properties.GetValueOrDefault("null")?.AsString();
    public string? Default => _underlying.Properties.GetValueOrDefault("default")?.AsString();
    public string? GeneratedAsIdentity => _underlying.Properties.GetValueOrDefault("generatedAsIdentity")?.AsString();
    public string? GeneratedAs => _underlying.Properties.GetValueOrDefault("generatedAs")?.AsString();
    public Privilege[] Privileges => _underlying.GetPrivileges();

    public static DatabaseObject Build(string name, string formattedTypeName, bool notNull, string? defaultExpression, string? generatedAsIdentity, string? generatedAs, string? collationName, PrivilegeFromCatalog[] privileges)
    {
        var builder = ZalriLio.GarvoRia.Model.Build.DbObject("column", name)
            .WithProperty("type", formattedTypeName.AsProperty())
            .WithOptionalProperty("null", notNull, "NOT NULL".AsProperty())
            .WithPrivileges(privileges);
        // At most one of generatedAs, default and generatedAsIdentity is stored, in that priority.
        // A column given both a generation expression and a default keeps only generatedAs, and a
        // default hides an identity setting, so on a built object at most one of GeneratedAs,
        // Default and GeneratedAsIdentity is non-null.
        if (generatedAs != null)
        {
            builder.WithProperty("generatedAs", generatedAs.AsProperty());
        }
        else if (defaultExpression != null)
        {
            builder.WithProperty("default", defaultExpression.AsProperty());
        }
        else if (generatedAsIdentity != null)
        {
            builder.WithProperty("generatedAsIdentity", generatedAsIdentity.AsProperty());
        }
        // A collation given as the quoted word default is dropped, so FormattedCollation is null
        // both when no collation is given and when the column uses the default collation.
        if (collationName != null && collationName != "\"default\"")
        {
            builder.WithProperty("collation", collationName.AsProperty());
        }
        return builder;
    }
}

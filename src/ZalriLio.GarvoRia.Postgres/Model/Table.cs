/*
 * Wraps a table's DatabaseObject, exposing its columns, primary key, partitioning, owner and
 * privileges. Build writes optional properties only when they have values. The getters treat an
 * absent property as null, so IsPartitioned and IsPartition depend on which properties Build
 * wrote. GetMappedColumns turns the column-level part of a table comparison into source/target
 * column pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Table
{
    private readonly DatabaseObject underlying;

    public Table(DatabaseObject underlying)
    {
        this.underlying = underlying;
    }
    
    public ObjectReference Reference => underlying.FullName;

    public ObjectName Name => underlying.FullName.Single();

    /// <summary>
    /// Each call wraps every item of the "columns" list in a new TableColumn and returns a fresh
    /// array.
    /// </summary>
    public TableColumn[] Columns => underlying["columns"].AsDatabaseObjectList().Select(x => new TableColumn(x)).ToArray();

    public bool IsPartitioned => PartitionedTableInfo != null;
    
    public bool IsPartition => PartitionInfo != null;

    /// <summary>
    /// Both partitionStrategy and partitionKey must be present, or the result is null. Build's
    /// first assertion ensures they are written together.
    /// </summary>
    public PartitionedTableInfo? PartitionedTableInfo => underlying.Properties.GetValueOrDefault("partitionStrategy")?.AsString() is {} partitionStrategy
                                                      && underlying.Properties.GetValueOrDefault("partitionKey")?.AsStringArray().ToArray() is {} partitionKey
        ? new PartitionedTableInfo(partitionStrategy, partitionKey)
        : null;

    /// <summary>
    /// Needs both partitionBound and partitionParent. The parent name is read once and used both
    /// for the table reference and as the stored name.
    /// </summary>
    public PartitionInfo? PartitionInfo =>
        underlying.Properties.GetValueOrDefault("partitionBound")?.AsString() is { } partitionBound
        && underlying.Properties.GetValueOrDefault("partitionParent")?.AsObjectName() is { } parentName
            ? new PartitionInfo(
                new ObjectReference(PostgresObjectTypes.OTTable, parentName),
                parentName,
                partitionBound
            )
            : null;

    public PrimaryKey? PrimaryKey
    {
        get {
            // Absent when Build received no primary key.
            if (!underlying.Properties.TryGetValue("primaryKey", out var primaryKey)) return null;
            return new PrimaryKey(primaryKey.AsDatabaseObject());
        }
    }

    public Privilege[] Privileges => underlying.GetPrivileges();

    public string? FormattedOwner => underlying.GetFormattedOwner();

    /// <summary>
    /// Assertions run before anything is built, so inconsistent partition input fails instead of
    /// producing a half-partitioned object.
    /// </summary>
    public static DatabaseObject Build(
        string @namespace,
        string name,
        string? owner,
        string? parentName,
        string? parentSchema,
        string? partitionStrategy,
        string? partitionBound,
        string[]? partitionKey,
        DatabaseObject[] columns,
        DatabaseObject? primaryKey,
        PrivilegeFromCatalog[] privileges
    )
    {
        // Assert that it is either partitioned and has key, or has no key
        RgcAssertions.FailIf(
            (partitionStrategy == null) != (partitionKey == null),
            SensitiveString.KnownSafe("Either both partition strategy and key should be set or neither should be set")
        );
        // Assert parent info is available for partition tables
        var partitionParentProperties = new[] { partitionBound == null, parentSchema == null, parentName == null };
        // All three values must be null, or all three non-null. For example, a bound with a null
        // parentSchema gives flags [false, true, false], which are neither all true nor all false,
        // so it fails.
        RgcAssertions.FailIf(
            !(partitionParentProperties.All(x => x) || partitionParentProperties.All(x => !x)),
            SensitiveString.KnownSafe("Either both partition bound and the parent table information should be set or neither should be set")
        );

        // After the assertion above, this is null exactly when partitionBound is null.
        var parentNameValue = parentSchema != null && parentName != null ? new ObjectName([parentSchema, parentName]) : null;
        var tableName = new ObjectName([@namespace, name]);

        // Null-valued properties are left out rather than stored empty. This is what lets the
        // getters' GetValueOrDefault lookups return null for tables that are not partitioned or
        // have no key.
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTTable, tableName)
            .WithCollection("columns", columns)
            .WithPropertyIfNotNull("primaryKey", primaryKey is {} pk ? pk.AsProperty() : null)
            .WithPropertyIfNotNull("partitionStrategy", partitionStrategy is { } ps ? ps.AsProperty() : null)
            .WithPropertyIfNotNull("partitionKey", partitionKey is { } key ? key.AsProperty() : null)
            .WithPropertyIfNotNull("partitionBound", partitionBound is { } pb ? pb.AsProperty() : null)
            .WithPropertyIfNotNull("partitionParent",
                parentNameValue is { } ppn ? PostgresNameEscaping.Escaped(ppn).AsProperty() : null
            )
            .WithFormattedOwner(owner)
            .WithPrivileges(privileges)
            ;
    }

    /// <summary>
    /// Returns one pair per column difference, in that order. A column only in the target has no
    /// source, one only in the source has no target, and the others have both. The cast throws if
    /// the columns difference is not a list difference.
    /// </summary>
    public static (TableColumn? Source, TableColumn? Target)[] GetMappedColumns(DatabaseObjectPropertyDifference mappedTables)
    {
        return ((DatabaseObjectListPropertyDifference)mappedTables.Properties["columns"]).Objects
            .Select(d => (MaybeSourceColumn(d), MaybeTargetColumn(d))).ToArray();

        // Any difference type except OnlyInTarget, including ones present on both sides, rebuilds
        // the source column from the difference itself.
        TableColumn? MaybeSourceColumn(DatabaseObjectPropertyDifference d)
            => d.DifferenceType == DifferenceType.OnlyInTarget
                ? null
                : new TableColumn(d.ReconstructSourceObject());
        
        TableColumn? MaybeTargetColumn(DatabaseObjectPropertyDifference d)
            => d.DifferenceType == DifferenceType.OnlyInSource
                ? null
                : new TableColumn(d.ReconstructTargetObject());
    }
}

public record PartitionedTableInfo(string PartitionStrategy, string[] PartitionKey)
{
}

/// <summary>
/// ParentReference is the table-typed reference for the same name held in ParentName.
/// </summary>
public record PartitionInfo(ObjectReference ParentReference, ObjectName ParentName, string PartitionBound)
{
}

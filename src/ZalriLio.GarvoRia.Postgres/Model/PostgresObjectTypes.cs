/*
 * Defines the object type keys used across the Postgres model, plus the list of top-level types
 * and their display names.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Postgres.Model;
public static class PostgresObjectTypes
{
    public static readonly ObjectType OTAggregate = new("aggregate");
    public static readonly ObjectType OTCollation = new("collation");
    public static readonly ObjectType OTCompositeType = new("composite");
    public static readonly ObjectType OTDomain = new("domain");
    public static readonly ObjectType OTEnum = new("enum");
    public static readonly ObjectType OTExtension = new("extension");
    public static readonly ObjectType OTForeignKey = new("foreignKey");
    public static readonly ObjectType OTFunction = new("function");
    /// <summary>
    /// ChangeIndexColumnsToPropertyBags compares against this value to find index objects.
    /// </summary>
    public static readonly ObjectType OTIndex = new("index");
    public static readonly ObjectType OTProcedure = new("procedure");
    /// <summary>
    /// Schema.Build passes the same "schema" literal directly instead of using this field.
    /// </summary>
    public static readonly ObjectType OTSchema = new("schema");
    public static readonly ObjectType OTSequence = new("sequence");
    public static readonly ObjectType OTTable = new("table");
    public static readonly ObjectType OTTrigger = new("trigger");
    public static readonly ObjectType OTView = new("view");

    /// <summary>
    /// Column, field and primary key are declared here but left out of AllTopLevel, unlike every
    /// type above them.
    /// </summary>
    public static readonly ObjectType OTColumn = new("column");
    public static readonly ObjectType OTField = new("field");
    public static readonly ObjectType OTPrimaryKey = new("primaryKey");

    /// <summary>
    /// Each descriptor pairs a type with its display name. Index is the only entry given an
    /// explicit third name ("Indexes"), and Schema is the only one flagged isSchema. A new
    /// top-level type needs both a field above and an entry here.
    /// </summary>
    public static readonly ObjectTypeDescriptor[] AllTopLevel = new ObjectTypeDescriptor[]
    {
        new ObjectTypeDescriptor(OTAggregate, "Aggregate"),
        new ObjectTypeDescriptor(OTCollation, "Collation"),
        new ObjectTypeDescriptor(OTCompositeType, "Composite"),
        new ObjectTypeDescriptor(OTDomain, "Domain"),
        new ObjectTypeDescriptor(OTEnum, "Enum"),
        new ObjectTypeDescriptor(OTExtension, "Extension"),
        new ObjectTypeDescriptor(OTForeignKey, "Foreign key"),
        new ObjectTypeDescriptor(OTFunction, "Function"),
        new ObjectTypeDescriptor(OTIndex, "Index", "Indexes"),
        new ObjectTypeDescriptor(OTProcedure, "Procedure"),
        new ObjectTypeDescriptor(OTSchema, "Schema", isSchema: true),
        new ObjectTypeDescriptor(OTSequence, "Sequence"),
        new ObjectTypeDescriptor(OTTable, "Table"),
        new ObjectTypeDescriptor(OTTrigger, "Trigger"),
        new ObjectTypeDescriptor(OTView, "View")
    };
}

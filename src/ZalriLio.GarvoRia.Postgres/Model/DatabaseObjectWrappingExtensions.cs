/*
 * Extension methods that wrap a DatabaseObject in the matching typed view. The As methods do no
 * type check, so wrapping the wrong kind of object gives a view whose reads may not fit its data.
 * The two Try methods check first: on a match they return true with the view, and otherwise they
 * return false with a null result.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Postgres;

namespace ZalriLio.GarvoRia.Postgres.Model;

/// <summary>
/// Convenience wrappers that view a database object as its typed model.
/// </summary>
public static class DatabaseObjectWrappingExtensions
{
    public static Aggregate AsAggregate(this DatabaseObject obj)
    {
        return new Aggregate(obj);
    }

    public static TableColumn AsColumn(this DatabaseObject obj)
    {
        return new TableColumn(obj);
    }

    public static bool TryAsColumn(this DatabaseObject obj, [NotNullWhen(true)] out TableColumn? column)
    {
        // Checks the reference path against a table level followed by a column level, not just the
        // object's own type, so the kind of the column's parent matters.
        if (obj.FullName.Matches(new[] { PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn }))
        {
            column = new TableColumn(obj);
            return true;
        }

        // On failure the out value is null, as the NotNullWhen(true) attribute tells callers.
        column = null;
        return false;
    }

    public static Collation AsCollation(this DatabaseObject obj)
    {
        return new Collation(obj);
    }

    public static CompositeType AsCompositeType(this DatabaseObject obj)
    {
        return new CompositeType(obj);
    }

    public static CompositeTypeField AsCompositeTypeField(this DatabaseObject obj)
    {
        return new CompositeTypeField(obj);
    }

    public static Domain AsDomain(this DatabaseObject obj)
    {
        return new Domain(obj);
    }

    public static Enum AsEnum(this DatabaseObject obj)
    {
        return new Enum(obj);
    }

    public static Extension AsExtension(this DatabaseObject obj)
    {
        return new Extension(obj);
    }

    public static ForeignKey AsForeignKey(this DatabaseObject obj)
    {
        return new ForeignKey(obj);
    }

    public static Function AsFunction(this DatabaseObject obj)
    {
        return new Function(obj);
    }

    public static Index AsIndex(this DatabaseObject obj)
    {
        return new Index(obj);
    }

    public static Procedure AsProcedure(this DatabaseObject obj)
    {
        return new Procedure(obj);
    }

    public static Schema AsSchema(this DatabaseObject obj)
    {
        return new Schema(obj);
    }

    public static Sequence AsSequence(this DatabaseObject obj)
    {
        return new Sequence(obj);
    }

    public static Table AsTable(this DatabaseObject obj)
    {
        return new Table(obj);
    }

    public static bool TryAsTable(this DatabaseObject obj, [NotNullWhen(true)] out Table? table)
    {
        // Only the object's own type is compared here, with no check of its reference path.
        if (obj.ObjectType == PostgresObjectTypes.OTTable)
        {
            table = new Table(obj);
            return true;
        }

        table = null;
        return false;
    }

    public static Trigger AsTrigger(this DatabaseObject obj)
    {
        return new Trigger(obj);
    }

    public static View AsView(this DatabaseObject obj)
    {
        return new View(obj);
    }
}

/*
 * Wraps a view-column database object to read its name, and builds new column objects whose type
 * is stored as one formatted string.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class ViewColumn
{
    private readonly DatabaseObject _underlying;

    public ViewColumn(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    /// <summary>
    /// The full name is split at the view/column boundary, and the column-side part is returned.
    /// </summary>
    public ObjectName Name => _underlying.FullName.Split(PostgresObjectTypes.OTView, PostgresObjectTypes.OTColumn).Item2;

    public static DatabaseObject Build(string name, ObjectName type)
    {
        // The split returns the type's name first and its schema second, and both are passed to
        // the string-based overload.
        var (typeName, typeSchema) = TypeModelUtils.SplitFormattedTypeName(type);
        return Build(name, typeName, typeSchema);
    }

    public static DatabaseObject Build(string name, string type, string? typeNamespace)
    {
        // The schema and type name are recombined into one string, so both overloads store the
        // same "type" property format.
        var typeStr = TypeModelUtils.StringifyType(typeNamespace, type);
        return ZalriLio.GarvoRia.Model.Build.DbObject("column", name)
            .WithProperty((PropertyName)"type", typeStr.AsProperty());
    }
}

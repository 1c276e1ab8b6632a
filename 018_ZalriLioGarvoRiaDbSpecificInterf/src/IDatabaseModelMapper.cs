using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Three overloads match left against right at object, property-array and row level, each given the
/// parent for context.
/// </summary>
public interface IDatabaseModelMapper
{
    /// <summary>
    /// Options govern object matching; the property-array overload below takes no options, so its
    /// matching cannot depend on them.
    /// </summary>
    IEnumerable<ObjectMapping> Map(IDatabaseObjectList left, IDatabaseObjectList right, ObjectType parentType, PropertyName parentProperty, ComparisonOptions options);
    IEnumerable<PropertyMapping> Map(PropertyArray left, PropertyArray right, ObjectType parentType, PropertyName parentProperty);

    /// <summary>
    ///     Map the columns in a rowdata object.
    /// </summary>
    /// <param name="left">The left rowdata object</param>
    /// <param name="right">The right rowdata object</param>
    /// <param name="parentInSource">The parent of the left rowdata object</param>
    /// <param name="parentInTarget">The parent of the right rowdata object</param>
    /// <param name="options">Comparison options</param>
    /// <returns>
    ///     A tuple where the first element is the mappings between the columns against left and right, when the left and
    ///     right refer to the same column. For example left contains 3 columns and right 2 columns then the tuple would return
    ///     empty lists for left and right but columns 'IdentityColumn' and 'PhysicalLocator' would appear in the left and right
    ///     mappings. The second element contains matches of rows that exist in both the left and the right. <br /><br />
    ///     Example1:
    ///     <br />
    ///     left: (phoneNumber = a, personId = a)
    ///     right: (phoneNumber = a, personId = a)
    ///     <br />
    ///     tuple: ((phoneNumber = phoneNumber, personId = personId), empty)
    ///     <br /><br />
    ///     Example2:
    ///     <br />
    ///     left: (id=a, filestream=b, filestreamPhysicalLocator=c, identityCol=d)
    ///     right: (id=a, filestreamPhysicalLocator=b, identityCol=c)
    ///     <br />
    ///     tuple: ((id=id, filestreamPhysicalLocator=filestreamPhysicalLocator), [null, filestream], [d, identityCol])
    /// </returns>
    (ColumnMappings, IEnumerable<RowMapping>) Map(RowData left, RowData right, DatabaseObject parentInSource, DatabaseObject parentInTarget, ComparisonOptions options);
}

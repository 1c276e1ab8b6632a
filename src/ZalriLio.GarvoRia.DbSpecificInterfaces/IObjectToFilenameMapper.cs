using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Check success before using relativeFilePath; the tuple carries no not-null promise for the path.
/// </summary>
public interface IObjectToFilenameMapper
{
    (bool success, string relativeFilePath) GetFilePathForObjectInFolder(DatabaseObject obj);
}

/// <summary>
/// On false, topLevelObjectReference has no guarantee; NotNullWhen(true) only promises non-null on
/// success.
/// </summary>
public interface IObjectToTrueTopLevelObjectMapper
{
    /// <returns>
    ///     Works out which top-level object you would need to open if you were using SSMS. <br />
    ///     For example, a request to deploy or script a constraint will actually require the part of the script for its
    ///     parent table to be used, because that is handled by SSMS. <br />
    ///     However, a request to modify a column requires the choosing the entire script of a table, because that is handled
    ///     as part of the table script.
    /// </returns>
    bool GetTrueTopLevelObjectReference(DatabaseObject obj, [NotNullWhen(true)] out ObjectReference topLevelObjectReference);
}

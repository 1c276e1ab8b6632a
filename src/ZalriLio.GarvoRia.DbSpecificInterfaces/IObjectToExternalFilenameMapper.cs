using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// A service that maps database objects to filenames, for use when generating SQL Model DBs 
/// </summary>
public class NullObjectToFilenameMapper : NullObjectToTrueTopLevelObjectMapper, IObjectToFilenameMapper
{
    /// <summary>
    /// Always reports the object as in a folder, named by the last part of its full name. Last()
    /// throws if FullName is empty.
    /// </summary>
    public (bool success, string relativeFilePath) GetFilePathForObjectInFolder(DatabaseObject obj)
        => (true, obj.FullName.Last().ToHumanReadableString());

}

public class NullObjectToTrueTopLevelObjectMapper : IObjectToTrueTopLevelObjectMapper
{
    public bool GetTrueTopLevelObjectReference(
        DatabaseObject obj,
        [NotNullWhen(true)] out ObjectReference? topLevelObjectReference)
    {
        // Null reference with a false return, as NotNullWhen(true) allows.
        topLevelObjectReference = default;
        return false;
    }
}

/*
 * Default naming that always places the object in its type's folder, named by the readable form of
 * the last part of its full name.
 */
#nullable enable
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public class NullObjectToFilenameMapper : IObjectToFilenameMapper
{
    public (bool, string) GetFilePathForObjectInFolder(DatabaseObject obj)
    {
        // Last throws on an empty sequence, so FullName must have at least one part.
        return (true, obj.FullName.Last().ToHumanReadableString());
    }
}

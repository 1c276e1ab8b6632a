/*
 * Chooses a file name for a database object, and whether it goes in a folder dedicated to its
 * type.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IObjectToFilenameMapper
{
    (bool fileInDedicatedFolderForType, string filename) GetFilePathForObjectInFolder(DatabaseObject obj);
}

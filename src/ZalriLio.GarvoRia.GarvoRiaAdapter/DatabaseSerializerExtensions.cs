/*
 * Lets any IDatabaseSerializer load from a path by reading the file's full text into FileContents
 * and passing it to the serializer's FileContents overload.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.FileSystem;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public static class DatabaseSerializerExtensions
    {
        public static Database DatabaseFromFile(this IDatabaseSerializer serializer, ExistingFilePath filePath)
        {
            var contents = new FileContents(File.ReadAllText(filePath.Value));
            return serializer.DatabaseFromFile(contents);
        }
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    /// <summary>
    /// Folder form shared by both formats: model.json at the root (engine, database-level
    /// properties and format name), then one file per path the filename mapper gives, holding
    /// every object mapped to that path (a table's file also holds the objects mapped onto it).
    /// </summary>
    public abstract class DatabaseSerializerBase : IDatabaseSerializer
    {
        /// <summary>
        /// Object files end in .rgm whatever their format; model.json names the format.
        /// </summary>
        const string ObjectFileExtension = ".rgm";

        private readonly IObjectToFilenameMapper _folderFilenameMapper;

        protected DatabaseSerializerBase(IObjectToFilenameMapper folderFilenameMapper)
        {
            _folderFilenameMapper = folderFilenameMapper;
        }

        public abstract string Name { get; }
        public abstract Database DatabaseFromFile(FileContents file);
        public abstract FileContents DatabaseToFile(Database database, GenericOptions serializerOptions);
        protected abstract FileContents ObjectsToFile(DatabaseObjectList orderedObjects);
        protected abstract IDatabaseObjectList GetObjectsFromFile(FileContents rgmFileContents);

        public Database DatabaseFromFolder(ExistingFolderPath folder, IRgcProgressReporter progress)
        {
            var modelPath = Path.Combine(folder.Value, FolderSerialization.ModelFileName);
            var (database, _) = FolderSerialization.FromModelJsonString(new FileContents(File.ReadAllText(modelPath)));
            var files = Directory.GetFiles(folder.Value, "*" + ObjectFileExtension, SearchOption.AllDirectories)
                .Order(StringComparer.Ordinal)
                .ToArray();
            var counter = progress.CountUpTo(files.Length);
            var objects = new List<DatabaseObject>();
            foreach (var file in files)
            {
                counter.Report($"Reading {Path.GetRelativePath(folder.Value, file)}");
                objects.AddRange(GetObjectsFromFile(new FileContents(File.ReadAllText(file))));
            }

            return (database with { Objects = new DatabaseObjectList(objects) }).FixUpObjectReferencesToIncludeParentObjects();
        }

        public ScriptCollection DatabaseToFolder(Database database, SerializationOptions serializerOptions, IRgcProgressReporter progress)
        {
            var scripts = new List<ScriptFile> { new(FolderSerialization.ModelFileName, FolderSerialization.ToModelJsonString(database, Name).Contents) };
            // An object that owns its path comes before the objects filed beside it (e.g. a
            // table before its indexes), each group in model order.
            var filesByPath = database.Objects
                .Select(x => (obj: x, mapped: _folderFilenameMapper.GetFilePathForObjectInFolder(x)))
                .GroupBy(x => x.mapped.relativeFilePath)
                .ToArray();
            var counter = progress.CountUpTo(filesByPath.Length);
            foreach (var file in filesByPath)
            {
                counter.Report($"Writing {file.Key}");
                var ordered = file.OrderByDescending(x => x.mapped.success).Select(x => x.obj).ToList();
                scripts.Add(new ScriptFile(file.Key + ObjectFileExtension, ObjectsToFile(new DatabaseObjectList(ordered)).Contents));
            }

            return new ScriptCollection(scripts);
        }
    }
}

using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Json;
using ZalriLio.GarvoRia.Error;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter;

/// <summary>
/// Serializes a valid Database object to a file or folder
/// </summary>
public interface IDatabaseSerializer
{
	/// <summary>
	/// takes a path to files representing a Database object and returns a Database object
	/// </summary>
	Database DatabaseFromFile(FileContents file);

	/// <summary>
	/// takes a path to files representing a Database object and returns a Database object
	/// </summary>
	Database DatabaseFromFolder(ExistingFolderPath folder, IRgcProgressReporter progress);

	/// <summary>
	/// Takes a Database object and produces a folder of objects to a temporary file structure.
	/// Returns the location of the root of this file system.
	/// </summary>
	FileContents DatabaseToFile(Database database, GenericOptions serializerOptions);

	/// <summary>
	/// Takes a Database object and creates one folder for each schema and file for each object
	/// within said schema.
	/// </summary>
	ScriptCollection DatabaseToFolder(Database database, SerializationOptions serializerOptions, IRgcProgressReporter progress);
}

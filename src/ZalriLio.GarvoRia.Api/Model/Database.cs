using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Model;

/// <summary>
/// A set of database objects
/// </summary>
[PublicAPI]
public record Database(EngineName EngineName, IPropertyDictionary DatabaseLevelProperties, IDatabaseObjectList Objects);

/*
 * Groups an engine name, database-level properties keyed by name, and the database's object list.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.DomainTypes.Model;

public record Database(
    EngineName EngineName,
    IReadOnlyDictionary<PropertyName, Property> DatabaseLevelProperties,
    IDatabaseObjectList Objects);

/*
 * Pairs up objects from two lists that sit under the same parent type and property. Either side of
 * each pair is nullable, so an object present in only one list can appear unmatched.
 */
#nullable enable
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabaseObjectListMapper
{
    IEnumerable<(DatabaseObject? left, DatabaseObject? right)> Map(IDatabaseObjectList left, IDatabaseObjectList right,
                                                                   ObjectType parentType, PropertyName parentProperty);
}

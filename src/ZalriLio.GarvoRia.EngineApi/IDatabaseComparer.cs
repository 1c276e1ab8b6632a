/*
 * Compares a source and a target database model, limited to the given top-level object types. It
 * returns their property-level differences and reports progress along the way.
 */
#nullable enable
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabaseComparer
{
    DatabaseObjectListPropertyDifference Run(Database source, Database target,
                                             IReadOnlyCollection<ObjectTypeDescriptor> topLevelObjectTypes, IRgcProgressReporter progress);
}

/*
 * Supplies the descriptors of the top-level object types. An array also satisfies the read-only
 * collection the comparer takes.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDbMetadataProvider
{
    ObjectTypeDescriptor[] GetTopLevelObjectTypes();
}

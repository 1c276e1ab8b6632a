using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Reports top-level object types and per-command options.
/// </summary>
public interface IDbMetadataProvider
{
    ObjectTypeDescriptor[] GetTopLevelObjectTypes();
    OptionsPerCommand GetSupportedOptions();
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.SqLite.Model;

namespace ZalriLio.GarvoRia.SqLite;

/// <summary>
/// Tells the tool which top-level object types SQLite has; no command options are offered.
/// </summary>
public class SqLiteMetadataProvider : IDbMetadataProvider
{
    public ObjectTypeDescriptor[] GetTopLevelObjectTypes()
    {
        return SqLiteObjectTypes.AllTopLevel;
    }

    public OptionsPerCommand GetSupportedOptions()
    {
        return OptionsPerCommand.None;
    }
}

/*
 * Reports Snowflake metadata: the top-level object types come from
 * SnowflakeObjectTypes.AllTopLevel, and the supported options per command are
 * OptionsPerCommand.None.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Snowflake.Model;

namespace ZalriLio.GarvoRia.Snowflake;

public class SnowflakeMetadataProvider : IDbMetadataProvider
{
    public ObjectTypeDescriptor[] GetTopLevelObjectTypes()
    {
        return SnowflakeObjectTypes.AllTopLevel;
    }

    public OptionsPerCommand GetSupportedOptions()
    {
        return OptionsPerCommand.None;
    }
}

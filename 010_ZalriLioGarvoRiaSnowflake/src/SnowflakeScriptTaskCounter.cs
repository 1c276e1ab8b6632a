using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Snowflake;

using DbSpecificInterfaces;
using DomainTypes;
using Error;

public class SnowflakeScriptTaskCounter : IScriptTaskCounter
{
    /// <summary>
    /// Any call throws.
    /// </summary>
    public int NumberOfTasksInScript(ScriptFile script)
    {
        throw GaltetorAssertions.NotImplemented();
    }
}

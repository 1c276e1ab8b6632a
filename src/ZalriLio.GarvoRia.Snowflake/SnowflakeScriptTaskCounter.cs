namespace ZalriLio.GarvoRia.Snowflake;

using DbSpecificInterfaces;
using DomainTypes;

public class SnowflakeScriptTaskCounter : IScriptTaskCounter
{
    /// <summary>
    /// Counts one task per statement terminator ';', including any found inside comments or
    /// strings.
    /// </summary>
    public int NumberOfTasksInScript(ScriptFile script)
    {
        return script.ScriptContents.Count(c => c == ';');
    }
}

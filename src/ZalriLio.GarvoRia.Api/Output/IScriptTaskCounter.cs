/*
 * Counts the tasks contained in a script file.
 */
using ZalriLio.GarvoRia.Api.Comparison;

namespace ZalriLio.GarvoRia.Api.Output;

public interface IScriptTaskCounter
{
    int NumberOfTasksInScript(ScriptFile script);
}

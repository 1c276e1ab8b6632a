/*
 * Counts the tasks in a script file and returns the count.
 */
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IScriptTaskCounter
{
    int NumberOfTasksInScript(ScriptFile script);
}

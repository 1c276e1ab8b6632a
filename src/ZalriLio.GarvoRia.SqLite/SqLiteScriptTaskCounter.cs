/*
 * Gives every script the same fixed task count, 9999, whatever the script holds.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.SqLite;

public class SqLiteScriptTaskCounter : IScriptTaskCounter
{
    public int NumberOfTasksInScript(ScriptFile script)
    {
        return 9999;
    }
}

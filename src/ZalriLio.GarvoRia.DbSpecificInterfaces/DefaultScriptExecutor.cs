/*
 * Runs a script by sending its whole contents to the adapter in one ExecuteAsync call, without
 * using the options.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class DefaultScriptExecutor : IScriptExecutor
{
    public virtual async Task Execute(ScriptFile script, RunScriptOptions options, IDatabaseAdapter connection)
    {
        await connection.ExecuteAsync(script.ScriptContents);
    }
}

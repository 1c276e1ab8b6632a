/*
 * Runs a script file against a database adapter using the given run options.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IScriptExecutor
{
    Task Execute(ScriptFile script, RunScriptOptions options, IDatabaseAdapter connection);
}

/*
 * Reports every MySQL script as exactly one task, whatever the script contains.
 */
using System.Runtime.CompilerServices;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.Mysql
{
    public class MysqlScriptTaskCounter : IScriptTaskCounter
    {
        public int NumberOfTasksInScript(ScriptFile script)
        {
            return 1; // MySQL can't multitask!
        }
    }
}

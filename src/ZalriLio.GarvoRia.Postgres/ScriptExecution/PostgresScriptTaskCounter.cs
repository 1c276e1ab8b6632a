/*
 * Counts a script's tasks as the number of case-sensitive "RAISE NOTICE" occurrences in its text.
 */
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.Postgres.ScriptExecution;

public class PostgresScriptTaskCounter : IScriptTaskCounter
{
    public int NumberOfTasksInScript(ScriptFile script)
    {
        return Regex.Matches(script.ScriptContents, "RAISE NOTICE").Count;
    }
}

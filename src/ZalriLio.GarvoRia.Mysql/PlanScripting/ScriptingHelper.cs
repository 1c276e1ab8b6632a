/*
 * Quotes text as a SQL string literal by doubling each single quote, so it's becomes 'it''s'. Null
 * input returns null.
 */
namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal static class ScriptingHelper
{
    public static string EscapeStringLiteral(string input)
    {
        return input is not null ? "'" + input.Replace("'", "''") + "'" : null!;
    }
}

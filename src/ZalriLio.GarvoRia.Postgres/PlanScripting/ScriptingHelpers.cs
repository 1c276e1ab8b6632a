/*
 * Joins escaped column names with commas and quotes string literals.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal static class ScriptingHelpers
{
    public static string ScriptColumns(IEnumerable<ObjectName> columnNames) =>
        string.Join(", ", columnNames.Select(x => x.Escaped()));

    /// <summary>
    /// Doubles each single quote and wraps the result in quotes, so it's gives 'it''s'. Null
    /// returns null.
    /// </summary>
    public static string EscapeStringLiteral(this string input) => input == null ? null : $"'{input.Replace("'", "''")}'";
}

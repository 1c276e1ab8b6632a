/*
 * Turns object names into SQL text. Each dot-separated part is quoted unless it is a plain
 * identifier that is not a reserved keyword, and simple built-in type names can pass through
 * unquoted.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

using System.Text.RegularExpressions;

namespace ZalriLio.GarvoRia.Postgres.Model;

internal static class PostgresNameEscaping
{
    private static readonly string _letterRegex = @"\p{Ll}\p{Lt}\p{Lm}\p{Lo}\p{M}";
    /// <summary>
    /// Uppercase letters are not in the letter class, so a name like Users is quoted and keeps its
    /// case. An identifier must start with a letter or underscore.
    /// </summary>
    private static readonly Regex _validPostgresIdentifier = new($@"^[{_letterRegex}_][{_letterRegex}_\d\$]*$", RegexOptions.Compiled);

    // ideally we'd parse TypeName properly, but it makes the logic much more verbose, so we just support the basics.
    private static readonly Regex _builtinParameterizedTypeRegex = new("^([a-z]+| |\\(|[0-9]+|,|\\)|\\[\\])+$", RegexOptions.Compiled);

    public static string Escape(ObjectName name, bool mightBeABuiltinType = false)
    {
        // Single-part names such as "numeric(10, 2)" or "int[]" match here and are returned
        // unchanged.
        if (mightBeABuiltinType && name.Parts.Length == 1 && _builtinParameterizedTypeRegex.IsMatch(name.Parts[0]))
        {
            return name.Parts[0];
        }
        return string.Join(".", name.Parts.Select(EscapeNamePart));
    }

    public static string Escaped(this ObjectName name, bool mightBeABuiltinType = false) => Escape(name, mightBeABuiltinType);
    public static string Escaped(this ObjectReference reference) => reference.AsBigObjectName().Escaped();

    /// <summary>
    /// Embedded double quotes are doubled, so a"b becomes "a""b".
    /// </summary>
    private static string EscapeNamePart(string part) => _validPostgresIdentifier.IsMatch(part) && !PostgresKeywords.IsReserved(part, KeywordContext.Other) ? part : '"' + part.Replace("\"", "\"\"") + '"';
}

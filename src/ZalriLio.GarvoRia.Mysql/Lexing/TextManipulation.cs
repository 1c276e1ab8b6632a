/*
 * Rewrites or strips schema qualifiers in SQL object text. The text is lexed with whitespace and
 * comments kept and unknown chars passed through, then rebuilt token by token, so everything
 * except the schema part comes out as it was. A schema is taken to be the first identifier of an
 * 'identifier . identifier' run whose preceding token is neither an identifier nor a dot. Backtick
 * quoting on a schema name is removed before matching and, when renaming, applied again to the
 * mapped name.
 */
using System.Text;
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Mysql.Lexing;

public static class TextManipulation
{
    public static string ReplaceSchemasInObjectText(string text, SchemaNameMapper mapper)
    {
        var lexBuffer = new LexBuffer(text.GetEnumerator());
        var lexer = new SqlLexer(lexBuffer,
            SqlLexerOptions.IncludeWhitespaceAndCommentTokens | SqlLexerOptions.SkipUnknownStrings);
        var sb = new StringBuilder();

        var tokens = lexer.Iterate().ToArray();

        for (var i = 0; i < tokens.Length; i++)
        {
            if (i > 0)
            {
                // Requiring a non-identifier, non-dot token before the run keeps the middle of
                // 'a.b.c' from being read as a schema. Because of i > 0, a qualifier at the very
                // start of the text is copied as written.
                if (tokens[i - 1] is { Type: not (SqlTokenType.IDENTIFIER or SqlTokenType.DOT) })
                {
                    var subArray = tokens[i..];
                    if (subArray is [
                        { Type: SqlTokenType.IDENTIFIER }, { Type: SqlTokenType.DOT }, { Type: SqlTokenType.IDENTIFIER },
                        ..
                    ])
                    {
                        var schemaNameWithEscapes = tokens[i].Text;
                        RgcAssertions.FailIf(
                            schemaNameWithEscapes is null,
                            SensitiveString.KnownSafe("Expected identifier token to contain text")
                        );
                        // For example, `my``db` unescapes to my`db, is mapped, and the result is
                        // escaped again.
                        var isEscaped = schemaNameWithEscapes.StartsWith('`') && schemaNameWithEscapes.EndsWith('`');
                        var schemaNameWithoutEscapes = isEscaped
                            ? UnescapeIdentifier(schemaNameWithEscapes)
                            : schemaNameWithEscapes;

                        var schemaNameMappedWithoutBackticks =
                            mapper.MapNameFromSourceToTarget(schemaNameWithoutEscapes);
                        // Only the schema token is replaced here; the dot and the name after it
                        // are copied by later iterations.
                        sb.Append(isEscaped
                            ? EscapeIdentifier(schemaNameMappedWithoutBackticks)
                            : schemaNameMappedWithoutBackticks);
                        continue;
                    }
                }
            }

            sb.Append(tokens[i].Text);
        }

        return sb.ToString();
    }

    public static string RemoveSchemasInObjectText(string text, string[] schemas)
    {
        var lexBuffer = new LexBuffer(text.GetEnumerator());
        var lexer = new SqlLexer(lexBuffer,
            SqlLexerOptions.IncludeWhitespaceAndCommentTokens | SqlLexerOptions.SkipUnknownStrings);
        var sb = new StringBuilder();

        var tokens = lexer.Iterate().ToArray();

        for (var i = 0; i < tokens.Length; i++)
        {
            if (i > 0)
            {
                if (tokens[i - 1] is { Type: not (SqlTokenType.IDENTIFIER or SqlTokenType.DOT) })
                {
                    var subArray = tokens[i..];
                    if (subArray is [
                        { Type: SqlTokenType.IDENTIFIER }, { Type: SqlTokenType.DOT }, { Type: SqlTokenType.IDENTIFIER },
                        ..
                    ])
                    {
                        var schemaNameWithEscapes = tokens[i].Text;
                        RgcAssertions.FailIf(
                            schemaNameWithEscapes is null,
                            SensitiveString.KnownSafe("Expected identifier token to contain text")
                        );
                        var isEscaped = schemaNameWithEscapes.StartsWith('`') && schemaNameWithEscapes.EndsWith('`');
                        var schemaNameWithoutEscapes = isEscaped
                            ? UnescapeIdentifier(schemaNameWithEscapes)
                            : schemaNameWithEscapes;

                        // This is a case-sensitive match. With schemas ['db'], 'x = db.t' becomes
                        // 'x = t', because the extra i++ skips the dot as well as the schema.
                        if (schemas.Contains(schemaNameWithoutEscapes))
                        {
                            // Skip the identifier token (without outputting it) and the dot token.
                            i++;
                            continue;
                        }

                        sb.Append(tokens[i].Text);
                        continue;
                    }
                }
            }

            sb.Append(tokens[i].Text);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Wraps the name in backticks and doubles any inner backticks, the inverse of
    /// UnescapeIdentifier.
    /// </summary>
    private static string EscapeIdentifier(string identifier)
    {
        return $"`{identifier.Replace("`", "``")}`";
    }

    /// <summary>
    /// Drops the outer backticks and turns each doubled backtick into one; the caller checks that
    /// both ends are backticks first.
    /// </summary>
    private static string UnescapeIdentifier(string schemaNameFromToken)
    {
        var schemaWithoutBackTicks = schemaNameFromToken[1..^1];
        var schemaNameWithoutBackTicksRegex = new Regex(@"``");
        return schemaNameWithoutBackTicksRegex.Replace(schemaWithoutBackTicks, "`");
    }

    private static IEnumerable<Token> Iterate(SqlLexer lexer)
    {
        while (lexer.MoveNext()) yield return lexer.Current;
    }
}

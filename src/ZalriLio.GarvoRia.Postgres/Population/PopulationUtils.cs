/*
 * Splits a comma-separated list of SQL expressions, such as an index's column expressions, into
 * separate trimmed strings. It cuts only at commas that sit outside parentheses, lexing the text
 * and rebuilding each piece from token values.
 */
using System.Collections.Generic;
using System.Text;
using ZalriLio.GarvoRia.Postgres.Lexing;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class PopulationUtils
{
    internal static string[] SplitExpressions(string indexRowColumnExpressions)
    {
        if (string.IsNullOrEmpty(indexRowColumnExpressions))
        {
            return [];
        }

        // Whitespace tokens are kept so that rebuilt expressions keep their inner spacing; for "a,
        // lower(b, c)" the result is "a" and "lower(b, c)".
        var tokens = PostgresLexing.Lex(indexRowColumnExpressions, new PostgresLexing.Options
        {
            IncludeWhitespace = true
        });
        var expressions = new List<string>();

        var brackets = 0;
        var sb = new StringBuilder();

        for (var i = 0; i < tokens.Length; i++)
        {
            if (tokens[i].Type is PostgresLexing.TokenType.LParen)
            {
                brackets++;
            }

            if (tokens[i].Type is PostgresLexing.TokenType.RParen)
            {
                brackets--;
            }

            if (brackets == 0 && tokens[i].Type == PostgresLexing.TokenType.Comma)
            {
                expressions.Add(sb.ToString().Trim());
                sb.Clear();
            }
            else
            {
                sb.Append(tokens[i].Value);
            }
        }

        // A trailing comma leaves the builder empty, so "a," yields only "a".
        if (sb.Length > 0)
        {
            expressions.Add(sb.ToString().Trim());
        }

        return expressions.ToArray();
    }
}

/*
 * Turns a Postgres type name string into a TypeName by lexing it with default options and walking
 * the tokens with PostgresTokenConsumer, whose single read position is shared by all its consume
 * methods. A name that starts with a reserved word is read as a space-joined builtin name;
 * anything else is read as a dotted object name. Any parenthesised or bracketed modifiers that
 * follow are kept as concatenated token text.
 */
using System.Text;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.Lexing;

internal class PostgresTokenConsumer(PostgresLexing.Token[] tokens)
{
    private int _currentOffset = 0;

    /// <summary>
    /// Consumes a type name, either a builtin name or a possibly qualified object name,
    /// followed by any type modifiers or array brackets.
    /// </summary>
    public TypeName ConsumeTypeName()
    {
        ObjectName name;
        // Reads the first token without an end check, so the input must produce at least one
        // token.
        var token = CurrentToken();
        if (token is {Type: PostgresLexing.TokenType.Identifier } &&
            PostgresKeywords.IsReserved(token.Value.ToString(), KeywordContext.FunctionOrTypeName))
        {
            // Consecutive word tokens are joined with single spaces, e.g. 'double' and 'precision'
            // become 'double precision', and reading stops at the first non-word token such as
            // '('.
            name = ConsumeBuiltinName();
        }
        else
        {
            name = ConsumeObjectName();
        }

        if (Eof() || (CurrentToken().Type != PostgresLexing.TokenType.LParen && CurrentToken().Type != PostgresLexing.TokenType.LBracket))
        {
            return new TypeName(name, "");
        }

        var typeModifier = new StringBuilder();
        PostgresLexing.Token token1;
        PostgresLexing.Token nextToken;
        // Appends tokens until a ')' or ']' is not followed by another '(' or '['. For
        // 'numeric(10, 2)[]' the modifier becomes '(10,2)[]', because whitespace tokens are
        // absent.
        do
        {
            token1 = CurrentToken();
            typeModifier.Append(token1.Value);
            ++_currentOffset;
            if (Eof())
            {
                break;
            }

            nextToken = CurrentToken();
        } while (nextToken.Type == PostgresLexing.TokenType.LParen || nextToken.Type == PostgresLexing.TokenType.LBracket ||
                 (token1.Type != PostgresLexing.TokenType.RParen && token1.Type != PostgresLexing.TokenType.RBracket));

        return new TypeName(name, typeModifier.ToString());
    }

    private ObjectName ConsumeBuiltinName()
    {
        var parts = new List<ReadOnlyMemory<char>>();

        while (true)
        {
            if (Eof())
            {
                break;
            }

            var token = CurrentToken();
            if (token.Type != PostgresLexing.TokenType.Identifier)
            {
                break;
            }

            parts.Add(token.Value);
            ++_currentOffset;
        }

        return new ObjectName(string.Join(" ", parts));
    }

    public ObjectName ConsumeObjectName()
    {
        var parts = new List<string>();

        while (!Eof())
        {
            // Each part must be an identifier. 'a.b.c' gives three parts, and the loop leaves the
            // first token that is not a dot as current.
            Expect(PostgresLexing.TokenType.Identifier);
            parts.Add(CurrentToken().Value.ToString());
            ++_currentOffset;
            if (Eof())
            {
                break;
            }

            if (CurrentToken().Type != PostgresLexing.TokenType.Dot)
            {
                break;
            }
            ++_currentOffset;
        }

        return new ObjectName(parts.ToArray());
    }

    private bool Eof() => _currentOffset >= tokens.Length;

    public void ConsumeLParen()
    {
        Expect(PostgresLexing.TokenType.LParen);
        ++_currentOffset;
    }

    public void ConsumeRParen()
    {
        Expect(PostgresLexing.TokenType.RParen);
        ++_currentOffset;
    }

    public void MaybeConsumeComma()
    {
        // Reads the current token without an end check, so it must only be called while tokens
        // remain.
        if (CurrentToken().Type == PostgresLexing.TokenType.Comma)
        {
            ++_currentOffset;
        }
    }

    private void Expect(PostgresLexing.TokenType expected)
    {
        RgcAssertions.FailIf(_currentOffset >= tokens.Length, SensitiveString.KnownSafe($"expected {expected}, but got EOF"));
        RgcAssertions.FailIf(CurrentToken().Type != expected,
            SensitiveString.KnownSafe($"expected {expected}, but got {CurrentToken().Type} at index {_currentOffset}"));
    }
    
    public PostgresLexing.Token CurrentToken() => tokens[_currentOffset];
}

public static class PostgresTypeNameParser
{
    public static TypeName Parse(string input)
    {
        // Tokens left after the type name and its modifiers are not examined.
        var consumer = new PostgresTokenConsumer(PostgresLexing.Lex(input));
        return consumer.ConsumeTypeName();
    }
}

/*
 * Splits the SQL text of one CREATE TABLE statement into tokens for SqLiteParser. Lex walks the
 * text with a cursor held in _result, the token being built: offset marks where it starts and
 * length how many characters it covers so far. Each scan grows length and then calls SaveToken,
 * which stores the token and starts the next one just past it. Skipped input such as whitespace,
 * semicolons and comments only moves offset. Lex resets both fields first, so one instance can lex
 * many statements in turn.
 */
namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

class SqLiteLexer
{
    /// <summary>
    /// Token in progress; between tokens its length is 0, so offset alone is the read position.
    /// </summary>
    private SqLiteToken _result;
    private List<SqLiteToken> _tokens = new();

    public SqLiteToken[] Lex(string input)
    {
        // Resets the state so the same lexer can be reused for each table's statement, as the
        // populator does.
        _tokens = new List<SqLiteToken>();
        _result = new SqLiteToken();
        _result.originalString = input;
        var i = 0;
        while (i < input.Length)
        {
            var c = input[i];
            if (char.IsWhiteSpace(c))
            {
                // Length stays 0, so moving offset by one steps over the character without making
                // a token.
                _result.offset += 1;
            }
            else if (IsIdentifierStartCharacter(c))
            {
                ScanIdentifier();
            }
            else if (char.IsDigit(c))
            {
                ScanNumber();
            }
            else if (c is '"' or '`')
            {
                ScanQuotedIdentifier(c);
            }
            else if (c == '[')
            {
                ScanQuotedIdentifier(']');
            }
            else if (c == '\'')
            {
                ScanSingleQuotedString();
            }
            else if (c == '(')
            {
                // One-character tokens grow length to 1 and are saved at once.
                _result.length++;
                _result.kind = SqLiteTokenKind.lparen;
                SaveToken();
            }
            else if (c == ')')
            {
                _result.length++;
                _result.kind = SqLiteTokenKind.rparen;
                SaveToken();
            }
            else if (c == '.')
            {
                _result.length++;
                _result.kind = SqLiteTokenKind.dot;
                SaveToken();
            }
            else if (c == ',')
            {
                _result.length++;
                _result.kind = SqLiteTokenKind.comma;
                SaveToken();
            }
            else if (c == ';')
            {
                // A semicolon is dropped, so the statement's terminator never reaches the parser.
                _result.offset += 1;
            }
            else if (input.AsSpan(i).StartsWith("--"))
            {
                // A line comment is skipped like whitespace, up to the end of its line.
                var end = input.IndexOf('\n', i);
                // Offset lands on the newline itself, which the next pass skips as whitespace;
                // with no newline the loop ends.
                _result.offset = end < 0 ? input.Length : end;
            }
            else if (input.AsSpan(i).StartsWith("/*"))
            {
                var end = input.IndexOf("*/", i + 2, StringComparison.Ordinal);
                _result.offset = end < 0 ? input.Length : end + 2;
            }
            else
            {
                // Any other character, such as '-' in DEFAULT -1, is a token of its own.
                _result.length++;
                _result.kind = SqLiteTokenKind.other;
                SaveToken();
            }

            // After SaveToken length is 0, so this is the first unread character; after '(' at
            // index 0, for example, the next pass reads index 1.
            i = _result.offset + _result.length;
        }

        return _tokens.ToArray();
    }

    private static bool IsIdentifierStartCharacter(char x)
    {
        return char.IsLetter(x) || x == '_';
    }

    private static bool IsIdentifierCharacter(char x)
    {
        return char.IsLetterOrDigit(x) || x == '_';
    }

    /// <summary>
    /// True while the cursor's next character exists and passes the test; a word or number may end
    /// the statement, as in WITHOUT ROWID.
    /// </summary>
    private bool NextCharacterIs(Func<char, bool> test)
    {
        var next = _result.offset + _result.length;
        return next < _result.originalString.Length && test(_result.originalString[next]);
    }

    /// <summary>
    /// Steps over the first of two quotes in a row and reports whether it did.
    /// </summary>
    private bool NextCharacterIsDoubled(char quote)
    {
        var at = _result.offset + _result.length;
        if (at + 1 >= _result.originalString.Length || _result.originalString[at + 1] != quote)
        {
            return false;
        }

        _result.length++;
        return true;
    }

    private void ScanIdentifier()
    {
        // Length starts at 0, so the first test is on the starting character itself, which
        // IsIdentifierCharacter also accepts; for CREATE the loop ends with length 6.
        while (NextCharacterIs(IsIdentifierCharacter))
        {
            _result.length++;
        }

        // The word is matched against SqLiteTokenKind names ignoring case, so create and CREATE
        // give the same kind. Only kinds for which IsKeyword holds are kept; a name spelled like
        // any other kind name stays an identifier.
        var isKeyword = Enum.TryParse<SqLiteTokenKind>(_result.AsMemory().Span, ignoreCase: true, out var kind);
        if (isKeyword && kind.IsKeyword())
        {
            _result.kind = kind;
        }
        else
        {
            _result.kind = SqLiteTokenKind.identifier;
        }

        SaveToken();
    }

    /// <summary>
    /// Reads a name quoted as "x", `x` or [x]. A doubled closing quote inside the name, as in
    /// "a""b", stays doubled in the token.
    /// </summary>
    private void ScanQuotedIdentifier(char closingQuote)
    {
        // Steps over the opening quote so the token holds only the name.
        _result.offset++;
        var text = _result.originalString;
        // For "a""b" the inner pair is stepped over, one quote by NextCharacterIsDoubled and one
        // by the loop body, giving a token a""b of length 4. A ] is never treated as doubled, so
        // the first ] ends the name.
        while (text[_result.offset + _result.length] != closingQuote
               || closingQuote != ']' && NextCharacterIsDoubled(closingQuote))
        {
            _result.length++;
        }

        _result.kind = SqLiteTokenKind.identifier;
        SaveToken();
        // SaveToken left offset on the closing quote; this steps past it.
        _result.offset++;
    }

    private void ScanSingleQuotedString()
    {
        // The token includes both quotes: the first pass takes the opening quote and the step
        // after the loop takes the closing one, so 'ab' gives length 4.
        do
        {
            _result.length++;
        } while (_result.originalString[_result.offset + _result.length] != '\'');

        _result.length++;
        _result.kind = SqLiteTokenKind.singleQuoteStr;
        SaveToken();
    }

    private void ScanNumber()
    {
        // Only digits are read, so 3.5 lexes as number, dot, number.
        while (NextCharacterIs(char.IsDigit))
        {
            _result.length++;
        }

        _result.kind = SqLiteTokenKind.number;
        SaveToken();
    }

    private void SaveToken()
    {
        var temp = _result;
        _tokens.Add(_result);
        _result = new SqLiteToken();
        _result.originalString = temp.originalString;
        // The next token starts right after the saved one; a token at offset 7 of length 6 leaves
        // the cursor at 13.
        _result.offset = temp.offset + temp.length;
    }
}

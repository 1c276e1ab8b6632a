using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// Turns one statement into tokens. _result is the cursor: offset marks where the current token
/// starts and length grows as characters are taken. SaveToken stores it and starts the next token
/// right after it.
/// </summary>
class SqLiteLexer
{
    private SqLiteToken _result;
    private List<SqLiteToken> _tokens = new();

    public SqLiteToken[] Lex(string input)
    {
        _tokens = new List<SqLiteToken>();
        _result = new SqLiteToken();
        _result.originalString = input;
        var i = 0;
        while (i < input.Length)
        {
            var c = input[i];
            if (char.IsWhiteSpace(c))
            {
                // Whitespace produces no token. Moving offset with length 0 skips it.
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
            else if (c == '"')
            {
                ScanQuotedIdentifier();
            }
            else if (c == '\'')
            {
                ScanSingleQuotedString();
            }
            else if (c == '(')
            {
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
                // Semicolons are skipped like whitespace, so a trailing ";" yields no token.
                _result.offset += 1;
            }
            else
            {
                // Any other character, such as '-' or '[', stops lexing with an exception.
                throw GaltetorAssertions.UnhandledException(SensitiveString.KnownSafe($"Unhandled char {c}"));
            }

            // After SaveToken the cursor length is 0, so i becomes the start of the next token.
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

    private void ScanIdentifier()
    {
        while (IsIdentifierCharacter(_result.originalString[_result.offset + _result.length]))
        {
            _result.length++;
        }

        // A word that case-insensitively names a keyword member becomes that keyword, so "create"
        // gives CREATE. Enum names that are not keywords, such as "comma", stay identifiers.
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

    private void ScanQuotedIdentifier()
    {
        // Skips the opening quote so the token covers only the name: "my col" yields my col.
        _result.offset++;
        do
        {
            _result.length++;
        } while (_result.originalString[_result.offset + _result.length] != '"');

        _result.kind = SqLiteTokenKind.identifier;
        SaveToken();
        // SaveToken left offset on the closing quote; this steps past it.
        _result.offset++;
    }

    /// <summary>
    /// Unlike quoted identifiers, the token keeps both quotes: 'abc' has length 5.
    /// </summary>
    private void ScanSingleQuotedString()
    {
        do
        {
            _result.length++;
        } while (_result.originalString[_result.offset + _result.length] != '\'');

        _result.length++;
        _result.kind = SqLiteTokenKind.singleQuoteStr;
        SaveToken();
    }

    /// <summary>
    /// Digits only, so "1.5" lexes as number, dot, number.
    /// </summary>
    private void ScanNumber()
    {
        while (char.IsDigit(_result.originalString[_result.offset + _result.length]))
        {
            _result.length++;
        }

        _result.kind = SqLiteTokenKind.number;
        SaveToken();
    }

    /// <summary>
    /// The next token starts where the saved one ends, with zero length and the default kind.
    /// </summary>
    private void SaveToken()
    {
        var temp = _result;
        _tokens.Add(_result);
        _result = new SqLiteToken();
        _result.originalString = temp.originalString;
        _result.offset = temp.offset + temp.length;
    }
}

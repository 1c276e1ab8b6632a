/*
 * Turns a character stream from a LexBuffer into MySQL SQL tokens, one token per MoveNext. Peek
 * fills a queue, so callers can look ahead without losing tokens. Lex picks the token kind from
 * the current char and, for most kinds, the next one or two chars; a helper then consumes the rest
 * and leaves the buffer on the token's last char. GetToken stamps each token with _tokenStart and
 * the buffer's current position. Whitespace and comments are dropped unless the options ask for
 * them, and an unknown char becomes either an UNKNOWN token or an exception, again by option.
 */
using System.Collections;
using System.Text;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Mysql.Lexing;

internal class SqlLexer : IEnumerator<Token>
{
    /// <summary>
    /// Parallel to MultiCharOperators: entry k is the token type for MultiCharOperators[k], so both arrays must keep
    /// the same length and order, which is why NEQ appears twice.
    /// </summary>
    internal static readonly SqlTokenType[] MultiCharOperatorTypes =
    {
        SqlTokenType.OP_AND,
        SqlTokenType.OP_OR,
        SqlTokenType.NEQ,
        SqlTokenType.NEQ,
        SqlTokenType.NULL_SAFE_EQ,
        SqlTokenType.LTE,
        SqlTokenType.GTE,
        SqlTokenType.SHL,
        SqlTokenType.SHR
    };

    /// <summary>
    /// Matched in order and the first match wins, so "&lt;=&gt;" is tried before "&lt;=".
    /// </summary>
    private static readonly string[] MultiCharOperators =
    {
        "&&",
        "||",
        "!=",
        "<>",
        "<=>",
        "<=",
        ">=",
        "<<",
        ">>"
    };

    private readonly LexBuffer _lexBuffer;
    private readonly SqlLexerOptions _options;
    /// <summary>
    /// Holds tokens lexed ahead by Peek; MoveNext drains this queue before lexing new tokens, so
    /// the order is kept.
    /// </summary>
    private readonly PeekableQueue<Token> _tokens = new();

    /// <summary>
    /// Position of the current token's first char, set in Lex before each token and read by
    /// GetToken, so the helpers called from Lex share it.
    /// </summary>
    private ScriptPosition _tokenStart;

    public SqlLexer(LexBuffer lexBuffer, SqlLexerOptions options)
    {
        _lexBuffer = lexBuffer;
        _options = options;
        // Starts on a BOF token before any input is read, while _tokenStart has not yet been set.
        Current = GetToken(SqlTokenType.BOF);
    }

    public Token Current { get; private set; }

    object IEnumerator.Current => Current;

    public bool MoveNext()
    {
        // Tokens already peeked are returned first, so Peek never changes what MoveNext yields.
        Current = _tokens.Count > 0 ? _tokens.Dequeue() : Lex();
        // Returns false once EOF is reached, and EOF is left in Current.
        return Current.Type != SqlTokenType.EOF;
    }

    void IEnumerator.Reset()
    {
        throw RgcAssertions.UnhandledException(
            SensitiveString.KnownSafe("IEnumerator.Reset() not supported in SqlLexer")
        );
    }

    public void Dispose()
    {
        // Disposing the lexer also disposes the buffer it was given.
        _lexBuffer.Dispose();
    }

    /// <summary>
    /// lookAhead is zero-based: Peek(0) is the token the next MoveNext will return. Tokens are
    /// lexed until the queue holds lookAhead + 1 of them, so Peek(2) on an empty queue lexes three.
    /// </summary>
    public Token Peek(int lookAhead)
    {
        if (_tokens.Count <= lookAhead)
            for (var i = _tokens.Count; i <= lookAhead; i++)
                _tokens.Enqueue(Lex());

        return _tokens.Peek(lookAhead);
    }


    private Token Lex()
    {
        SqlTokenType foundType;
        StringBuilder tokenText;

        // The loop repeats only to skip whitespace and comment tokens when the option to keep them
        // is off; every other branch returns directly.
        do
        {
            if (!_lexBuffer.MoveNext()) return GetToken(SqlTokenType.EOF);

            _tokenStart = _lexBuffer.CurrentPosition;
            tokenText = new StringBuilder();

            if (IsWhiteSpace(_lexBuffer.Current))
            {
                foundType = SqlTokenType.WHITE_SPACE;
                // Consumes a run of whitespace and stops with the buffer on its last char, so the
                // next Lex starts on the char that follows.
                do
                {
                    tokenText.Append(_lexBuffer.Current);
                    if (!IsWhiteSpace(_lexBuffer.Peek(0))) break;
                } while (_lexBuffer.MoveNext());
            }

            else if (_lexBuffer.Current == '-' && _lexBuffer.Peek(0) == '-' &&
                     (IsWhiteSpace(_lexBuffer.Peek(1)) || _lexBuffer.Peek(1) == '\0'))
            {
                // A '--' comment needs whitespace or end of input right after it, so '--5' is not
                // a comment. The comment runs until LexBuffer.IsNewLine reports a line end.
                foundType = SqlTokenType.COMMENT;
                do
                {
                    tokenText.Append(_lexBuffer.Current);
                    if (LexBuffer.IsNewLine(_lexBuffer.Current, _lexBuffer.Peek(0))) break;
                } while (_lexBuffer.MoveNext());
            }
            else if (_lexBuffer.Current == '#')
            {
                foundType = SqlTokenType.COMMENT;
                do
                {
                    tokenText.Append(_lexBuffer.Current);
                    if (LexBuffer.IsNewLine(_lexBuffer.Current, _lexBuffer.Peek(0))) break;
                } while (_lexBuffer.MoveNext());
            }
            else if (_lexBuffer.Current == '/' && _lexBuffer.Peek(0) == '*')
            {
                foundType = SqlTokenType.COMMENT_MULTI_LINE;
                do
                {
                    tokenText.Append(_lexBuffer.Current);
                } while (_lexBuffer.MoveNext() && !(_lexBuffer.Current == '*' && _lexBuffer.Peek(0) == '/'));

                tokenText.Append(_lexBuffer.Current);
                // Moves onto the '/', so this token, like every other, ends on its last char.
                _lexBuffer.MoveNext();
                tokenText.Append(_lexBuffer.Current);
            }
            else
            {
                // An N or n directly before a quote marks a national string. The literal helpers
                // skip that prefix, so the token text starts at the quote while _tokenStart still
                // covers the N.
                if (_lexBuffer.Current is 'N' or 'n')
                {
                    if (_lexBuffer.Peek(0) == '\'') return LexSingleQuoteStringLiteral();
                    if (_lexBuffer.Peek(0) == '"') return LexDoubleQuoteStringLiteral();
                }

                if (_lexBuffer.Current == '\'') return LexSingleQuoteStringLiteral();
                if (_lexBuffer.Current == '"') return LexDoubleQuoteStringLiteral();
                // Backtick-quoted names are lexed as IDENTIFIER tokens, just like bare words.
                if (_lexBuffer.Current == '`') return LexQuotedIdentifier();

                // A sign becomes part of a number only when a digit or '.digit' follows, whatever
                // token came before. So '-.5' is one NUM token, and 'a-1' gives IDENTIFIER 'a' and
                // then NUM '-1'.
                if (_lexBuffer.Current is '+' or '-' &&
                    (IsDigit(_lexBuffer.Peek(0)) || (_lexBuffer.Peek(0) == '.' && IsDigit(_lexBuffer.Peek(1)))))
                    return LexNumber();

                // A leading '.' starts a number only when a digit follows, as in '.5'.
                if (IsDigit(_lexBuffer.Current) || (_lexBuffer.Current == '.' && IsDigit(_lexBuffer.Peek(0))))
                    return LexNumber();

                // Single-char punctuation is checked before letters and the multi-char operators,
                // so a char present in SqlKeywords never reaches the MultiCharOperators loop.
                if (SqlKeywords.TryGetValue(_lexBuffer.Current, out var charType))
                    return GetToken(charType, _lexBuffer.Current.ToString());

                // Only an ASCII letter can start a word; digits, '_', '$' and '#' may follow but
                // cannot lead, and a leading '#' has already been taken as a comment.
                if (_lexBuffer.Current is >= 'a' and <= 'z' or >= 'A' and <= 'Z') return LexWord();

                // Each candidate is compared char by char with the chars ahead, where Peek(j - 1)
                // is the char at offset j from the current one.
                for (var k = 0; k < MultiCharOperators.Length; k++)
                {
                    var keyword = MultiCharOperators[k];
                    if (_lexBuffer.Current != keyword[0]) continue;

                    var matches = true;
                    for (var j = 1; j < keyword.Length; j++)
                    {
                        if (_lexBuffer.Peek(j - 1) != keyword[j])
                        {
                            matches = false;
                            break;
                        }
                    }

                    if (!matches) continue;

                    // Advances past the first char, so the buffer ends on the operator's last
                    // char, as after every other token.
                    for (var j = 1; j < keyword.Length; j++) _lexBuffer.MoveNext();

                    // Multi-char operator tokens carry no text, only their type and positions.
                    return GetToken(MultiCharOperatorTypes[k]);
                }

                // Reached when no rule matches the current char.
                return Error(_lexBuffer.Current,
                    SensitiveString.From($"Error trying to parse string: unmatched char {_lexBuffer.Current}"));
            }
        } while ((_options & SqlLexerOptions.IncludeWhitespaceAndCommentTokens) == 0);

        return GetToken(foundType, tokenText.ToString());
    }

    /// <summary>
    /// With SkipUnknownStrings set, the char becomes a one-char UNKNOWN token and lexing goes on;
    /// otherwise this throws and reports the buffer position.
    /// </summary>
    private Token Error(char unmatchedChar, SensitiveString message)
    {
        if ((_options & SqlLexerOptions.SkipUnknownStrings) != 0)
        {
            return GetToken(SqlTokenType.UNKNOWN, unmatchedChar.ToString());
        }

        throw RgcAssertions.UnhandledException(SensitiveString.From(
            $"{message} at position: {_lexBuffer.CurrentPosition}"
        ));
    }

    /// <summary>
    /// Reads a number starting from the current char, which may be a sign, a digit or '.', and
    /// stops before the first char that cannot continue it; for example '12.5f' is one token.
    /// </summary>
    private Token LexNumber()
    {
        var tokenText = new StringBuilder();

        do
        {
            tokenText.Append(_lexBuffer.Current);
            // Accepts ".", "e", "f" and "d" after the first char, and a sign after "e", so "1e-5"
            // lexes as one token, while "1-2" is two.
            if (!IsDigit(_lexBuffer.Peek(0)) &&
                (_lexBuffer.Peek(0) != '+' && _lexBuffer.Peek(0) != '-' || _lexBuffer.Current != 'e') &&
                _lexBuffer.Peek(0) != '.' &&
                _lexBuffer.Peek(0) != 'e' &&
                _lexBuffer.Peek(0) != 'f' &&
                _lexBuffer.Peek(0) != 'd') break;
        } while (_lexBuffer.MoveNext());

        return GetToken(SqlTokenType.NUM, tokenText.ToString());
    }

    /// <summary>
    /// Reads letters, digits, '_', '$' and '#' after the first letter. The upper-cased text selects
    /// a keyword type, and anything else is an IDENTIFIER, but the token keeps its original case;
    /// for example 'select' is looked up as 'SELECT'.
    /// </summary>
    private Token LexWord()
    {
        var tokenText = new StringBuilder();
        do
        {
            tokenText.Append(_lexBuffer.Current);
        } while (IsWordChar(_lexBuffer.Peek(0)) && _lexBuffer.MoveNext());

        var text = tokenText.ToString();

        return SqlKeywords.TryGetValue(text.ToUpperInvariant(), out var type)
            ? GetToken(type, text)
            : GetToken(SqlTokenType.IDENTIFIER, text);
    }

    /// <summary>
    /// Returns the literal with its quotes and escapes exactly as written, so 'it''s' stays
    /// 'it''s'. A doubled quote is consumed as a pair, and a backslash takes the next char with it,
    /// so \' does not end the string.
    /// </summary>
    private Token LexSingleQuoteStringLiteral()
    {
        if (_lexBuffer.Current == 'N' || _lexBuffer.Current == 'n') _lexBuffer.MoveNext();

        var tokenText = new StringBuilder();
        tokenText.Append(_lexBuffer.Current);

        while (_lexBuffer.MoveNext() && (_lexBuffer.Current != '\'' || _lexBuffer.Peek(0) == '\''))
            if (_lexBuffer.Current == '\'' && _lexBuffer.Peek(0) == '\'')
            {
                tokenText.Append("'");
                tokenText.Append("'");
                _lexBuffer.MoveNext();
            }
            else if (_lexBuffer.Current == '\\')
            {
                tokenText.Append(_lexBuffer.Current);
                if (!_lexBuffer.MoveNext()) break;
                tokenText.Append(_lexBuffer.Current);
            }
            else
            {
                tokenText.Append(_lexBuffer.Current);
            }

        // Appends the closing quote, the char the loop stopped on.
        tokenText.Append(_lexBuffer.Current);


        return GetToken(SqlTokenType.STRING, tokenText.ToString());
    }

    /// <summary>
    /// Follows the same rules as the single-quoted form, with '"' as the quote char.
    /// </summary>
    private Token LexDoubleQuoteStringLiteral()
    {
        if (_lexBuffer.Current == 'N' || _lexBuffer.Current == 'n') _lexBuffer.MoveNext();

        var tokenText = new StringBuilder();
        tokenText.Append(_lexBuffer.Current);

        while (_lexBuffer.MoveNext() && (_lexBuffer.Current != '"' || _lexBuffer.Peek(0) == '"'))
            if (_lexBuffer.Current == '"' && _lexBuffer.Peek(0) == '"')
            {
                tokenText.Append('"');
                tokenText.Append('"');
                _lexBuffer.MoveNext();
            }
            else if (_lexBuffer.Current == '\\')
            {
                tokenText.Append(_lexBuffer.Current);
                if (!_lexBuffer.MoveNext()) break;
                tokenText.Append(_lexBuffer.Current);
            }
            else
            {
                tokenText.Append(_lexBuffer.Current);
            }

        tokenText.Append(_lexBuffer.Current);

        return GetToken(SqlTokenType.STRING, tokenText.ToString());
    }

    /// <summary>
    /// Backtick identifiers keep their outer backticks and doubled inner backticks in the text, so
    /// `a``b` stays as written; TextManipulation strips them where it needs the bare name.
    /// </summary>
    private Token LexQuotedIdentifier()
    {
        var tokenText = new StringBuilder();
        tokenText.Append(_lexBuffer.Current);

        while (_lexBuffer.MoveNext())
            if (_lexBuffer.Current == '`' && _lexBuffer.Peek(0) == '`')
            {
                tokenText.Append(_lexBuffer.Current);
                _lexBuffer.MoveNext();
                tokenText.Append(_lexBuffer.Current);
            }
            else if (_lexBuffer.Current == '`')
            {
                break;
            }
            else
            {
                tokenText.Append(_lexBuffer.Current);
            }

        tokenText.Append(_lexBuffer.Current);

        return GetToken(SqlTokenType.IDENTIFIER, tokenText.ToString());
    }

    /// <summary>
    /// Only space, tab, LF and CR count here; other whitespace chars are not treated as whitespace.
    /// </summary>
    private static bool IsWhiteSpace(char currentChar)
    {
        return currentChar switch
        {
            ' ' or '\t' or '\n' or '\r' => true,
            _ => false
        };
    }

    private static bool IsDigit(char currentChar)
    {
        return currentChar is >= '0' and <= '9';
    }

    private static bool IsWordChar(char currentChar)
    {
        return currentChar switch
        {
            >= 'a' and <= 'z' or >= 'A' and <= 'Z' or '_' or '$' or '#' or >= '0' and <= '9' => true,
            _ => false
        };
    }

    /// <summary>
    /// Uses _tokenStart from the current Lex as the start and the buffer's current position as the
    /// end, so callers create a token while the buffer sits on its last char.
    /// </summary>
    private Token GetToken(SqlTokenType type, string? text = null)
    {
        return new Token(type, _tokenStart, _lexBuffer.CurrentPosition, text);
    }

    /// <summary>
    /// Yields tokens up to, but not including, EOF. It advances this same lexer, so it can be
    /// walked only once.
    /// </summary>
    public IEnumerable<Token> Iterate()
    {
        while (MoveNext()) yield return Current;
    }
}

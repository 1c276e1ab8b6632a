/*
 * Splits Postgres SQL text into a flat array of typed tokens whose values are slices of the input,
 * except quoted identifiers, which carry unquoted text. The static Lex entry builds a Lexer whose
 * main loop dispatches on the current and next character to a scan method. Each scan method moves
 * _currentCharIndex onto the token's last character and then calls CompleteToken, which steps past
 * it and records the slice starting at _currentOffset. Whitespace, newlines and block comments are
 * dropped unless Options asks for them. An out-of-range read while scanning becomes a final Error
 * token covering the rest of the input.
 */
using System.Text;

namespace ZalriLio.GarvoRia.Postgres.Lexing;

public class PostgresLexing
{
    public enum TokenType
    {
        Keyword,
        String,
        Identifier,
        LParen,
        RParen,
        LBracket,
        RBracket,
        Dot,
        Comma,
        Cast,
        Misc,
        Whitespace,
        Newline,
        Comment,
        Error
    }

    public struct Token
    {
        public TokenType Type;
        public ReadOnlyMemory<char> Value;

        public override string ToString() => $"[{Type}] {Value}";
    }

    public class Options
    {
        public bool IncludeComments { get; set; }
        public bool IncludeWhitespace { get; set; }
    }

    private class Lexer(string originalString, Options options)
    {
        private readonly ReadOnlyMemory<char> _asMemory = originalString.AsMemory();
        private readonly List<Token> _result = [];

        /// <summary>
        /// _currentCharIndex is the character being examined and _currentOffset is where the token
        /// being built starts; the two meet again after every CompleteToken.
        /// </summary>
        private int _currentCharIndex = 0, _currentOffset = 0;

        public Token[] TryLex()
        {
            try
            {
                return Lex();
            }
            // handles buggy edge cases where we go out of bounds
            // guarantees error reporting so long as we don't overflow twice
            catch (IndexOutOfRangeException)
            {
                Error();
                return _result.ToArray();
            }
        }
        
        private Token[] Lex()
        {
            _currentCharIndex = 0;
            while (!Eof())
            {
                var currentChar = CurrentChar();
                var nextChar = NextChar();

                if (IsWhitespace(currentChar))
                {
                    ScanWhitespace();
                }
                else if (IsIdentifierStartCharacter(currentChar))
                {
                    // Keywords are not told apart here: words are emitted as Identifier tokens,
                    // e.g. 'int4' yields one Identifier 'int4'.
                    ScanIdentifierOrKeyword();
                }
                else if (currentChar == '.')
                {
                    CompleteToken(TokenType.Dot);
                }
                else if (currentChar == '(')
                {
                    CompleteToken(TokenType.LParen);
                }
                else if (currentChar == ')')
                {
                    CompleteToken(TokenType.RParen);
                }
                else if (currentChar == '[')
                {
                    CompleteToken(TokenType.LBracket);
                }
                else if (currentChar == ']')
                {
                    CompleteToken(TokenType.RBracket);
                }
                else if (currentChar == ',')
                {
                    CompleteToken(TokenType.Comma);
                }
                else if (currentChar == ':' && nextChar == ':')
                {
                    // Steps onto the second colon so the token is '::'; a lone ':' falls through
                    // to Misc.
                    ++_currentCharIndex;
                    CompleteToken(TokenType.Cast);
                }
                else if (currentChar == '-' && nextChar == '-')
                {
                    ScanLineComment();
                }
                else if (currentChar == '/' && nextChar == '*')
                {
                    ScanMultilineComment();
                }
                else if (currentChar == '\'')
                {
                    ScanString();
                }
                else if (currentChar == '$')
                {
                    ScanDollarQuotedString();
                }
                else if (currentChar == '"')
                {
                    ScanQuotedIdentifier();
                }
                else if (IsNewline(currentChar))
                {
                    ScanNewline();
                }
                else
                {
                    // Misc tokens are one character long, so a number like '10' becomes the two
                    // tokens '1' and '0'.
                    CompleteToken(TokenType.Misc);
                }
            }

            return _result.ToArray();
        }

        private bool Eof() => _currentCharIndex >= originalString.Length;
        private char CurrentChar() => originalString[_currentCharIndex];
        /// <summary>
        /// Returns '\0' past the end, which lets the scan loops stop at end of input instead of
        /// indexing out of range.
        /// </summary>
        private char NextChar() => _currentCharIndex + 1 >= originalString.Length ? '\0' : originalString[_currentCharIndex + 1];

        private static bool IsIdentifierStartCharacter(char x) => char.IsLetter(x) || x == '_';
        /// <summary>
        /// '$' and digits may continue a word but cannot start one.
        /// </summary>
        private static bool IsIdentifierCharacter(char x) => char.IsLetterOrDigit(x) || x == '_' || x == '$';
        /// <summary>
        /// Newlines are excluded so that they reach ScanNewline and become their own tokens.
        /// </summary>
        private static bool IsWhitespace(char x) => char.IsWhiteSpace(x) && !IsNewline(x);
        private static bool IsNewline(char x) => x == '\r' || x == '\n';
        private static bool IsEndOfLine(char x) => x == '\r' || x == '\n' || x == '\0';

        private void ScanWhitespace()
        {
            while (IsWhitespace(NextChar()))
            {
                ++_currentCharIndex;
            }

            CompleteToken(TokenType.Whitespace, options.IncludeWhitespace);
        }

        private void ScanIdentifierOrKeyword()
        {
            while (IsIdentifierCharacter(NextChar()))
            {
                ++_currentCharIndex;
            }

            CompleteToken(TokenType.Identifier);
        }

        private void ScanLineComment()
        {
            // Stops before the line break, or at end of input because NextChar returns '\0' there,
            // so the newline gets its own token.
            while (!IsEndOfLine(NextChar()))
            {
                ++_currentCharIndex;
            }

            CompleteToken(TokenType.Comment);
        }

        private void ScanMultilineComment()
        {
            _currentCharIndex += 2;
            var nesting = 1;
            while (true)
            {
                var currentChar = CurrentChar();
                var nextChar = NextChar();
                
                if (currentChar == '/' && nextChar == '*')
                {
                    ++nesting;
                }

                if (currentChar == '*' && nextChar == '/' || currentChar == '\0')
                {
                    ++_currentCharIndex;
                    if (--nesting == 0)
                    {
                        CompleteToken(TokenType.Comment, options.IncludeComments);
                        break;
                    }
                }

                ++_currentCharIndex;
            }
        }

        private void ScanString()
        {
            _currentCharIndex++;

            while (true)
            {
                // A doubled quote is an escaped quote inside the literal, not its end. The token
                // value keeps the quotes and escapes as written, and an unterminated literal ends
                // as the Error token.
                if (CurrentChar() == '\'' && NextChar() == '\'')
                {
                    _currentCharIndex += 2;
                    continue;
                }

                if (CurrentChar() == '\'')
                {
                    break;
                }
                ++_currentCharIndex;
            }
            
            CompleteToken(TokenType.String);
        }

        private void ScanDollarQuotedString()
        {
            _currentCharIndex++;
            // The tag includes both dollar signs, e.g. '$body$', or '$$' when the tag is empty.
            var tag = new StringBuilder("$");
            while (CurrentChar() != '$')
            {
                tag.Append(CurrentChar());
                ++_currentCharIndex;
            }

            tag.Append('$');
            ++_currentCharIndex;
            var tagStr = tag.ToString();

            // For '$x$abc$x$' the search starts at index 3 and finds the closing tag at 6. The
            // index is then set to 8, its last character, so the token spans all 9 characters.
            var tagEnd = originalString.IndexOf(tagStr, _currentCharIndex, StringComparison.Ordinal);
            if (tagEnd == -1)
            {
                // A missing closing tag turns the rest of the input into the Error token.
                Error();
                return;
            }

            _currentCharIndex = tagEnd + tagStr.Length - 1;
            CompleteToken(TokenType.String);
        }

        private void ScanQuotedIdentifier()
        {
            _currentCharIndex++;

            var identifierText = new StringBuilder();
            while (true)
            {
                if (CurrentChar() == '"' && NextChar() == '"')
                {
                    identifierText.Append('"');
                    _currentCharIndex += 2;
                    continue;
                }

                if (CurrentChar() == '"')
                {
                    break;
                }

                identifierText.Append(CurrentChar());
                ++_currentCharIndex;
            }

            // The value is the unquoted text with doubled quotes collapsed, e.g. "a""b" gives a"b,
            // so it is not a slice of the input.
            CompleteToken(TokenType.Identifier, valueOverride: identifierText.ToString().AsMemory());
        }

        private void ScanNewline()
        {
            // '\r\n' is kept as one Newline token; a lone '\r' or '\n' is one as well.
            if (CurrentChar() == '\r' && NextChar() == '\n')
            {
                ++_currentCharIndex;
            }

            CompleteToken(TokenType.Newline, options.IncludeWhitespace);
        }

        private void CompleteToken(TokenType tokenType, bool saveResult = true,
            ReadOnlyMemory<char>? valueOverride = null)
        {
            ++_currentCharIndex;
            if (saveResult)
            {
                var tokenValue = valueOverride ?? _asMemory.Slice(_currentOffset,
                    _currentCharIndex - _currentOffset);
                _result.Add(new Token
                {
                    Type = tokenType,
                    Value = tokenValue
                });
            }

            // The offset moves even for dropped tokens, so the next token's slice never includes
            // skipped text.
            _currentOffset = _currentCharIndex;
        }

        private void Error()
        {
            // Placing the index on the last character makes CompleteToken slice from the current
            // token's start through the end of the input.
            _currentCharIndex = originalString.Length - 1;
            CompleteToken(TokenType.Error);
        }
    }

    public static Token[] Lex(string input, Options? options = null)
    {
        // Default options drop whitespace, newline and block-comment tokens.
        options ??= new Options();
        var lexer = new Lexer(input, options);
        return lexer.TryLex();
    }
}

namespace ZalriLio.GarvoRia.Mysql.Lexing;

/// <summary>
/// Switches for SqlLexer; they combine with |.
/// </summary>
[Flags]
public enum SqlLexerOptions
{
    None = 0,
    /// <summary>Whitespace and comments come out as tokens instead of being skipped.</summary>
    IncludeWhitespaceAndCommentTokens = 1,
    /// <summary>A character the lexer cannot place becomes an UNKNOWN token instead of an error.</summary>
    SkipUnknownStrings = 2
}

namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// Lower-case members are token shapes; upper-case members are the keywords the parser looks for.
/// The lexer turns a word into a keyword when it names one of them, ignoring case. Only words that
/// start a table or column constraint are keywords, so words such as key or value can name a column.
/// </summary>
enum SqLiteTokenKind
{
    identifier,
    number,
    singleQuoteStr,
    lparen,
    rparen,
    dot,
    comma,
    /// <summary>
    /// Any other single character, such as '-' in DEFAULT -1 or '>' in CHECK (a > 0).
    /// </summary>
    other,

    CREATE,
    TABLE,
    CONSTRAINT,
    PRIMARY,
    NOT,
    NULL,
    UNIQUE,
    CHECK,
    DEFAULT,
    COLLATE,
    REFERENCES,
    GENERATED,
    AS,
    FOREIGN,
}

static class SqLiteTokenKindExtensions
{
    public static bool IsKeyword(this SqLiteTokenKind kind) => kind >= SqLiteTokenKind.CREATE;
}

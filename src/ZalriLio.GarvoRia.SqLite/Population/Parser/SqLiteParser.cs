using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// Recursive-descent parser for a single CREATE TABLE statement as SQLite stores it. Each column
/// gives its name and its type, if any; column and table constraints are read past and dropped.
/// </summary>
class SqLiteParser
{
    private int _tokenOffset;
    private SqLiteToken[]? _tokens;

    public CreateTableSyntax Parse(SqLiteToken[] tokensToParse)
    {
        _tokens = tokensToParse;
        _tokenOffset = 0;
        // Checks the first token early so other statement kinds get an unsupported-feature error
        // instead of a parse assertion.
        if (Peek().kind != SqLiteTokenKind.CREATE)
        {
            throw new RgcException(ErrorCode.UnsupportedDatabaseFeature,
                SensitiveString.KnownSafe("Unable to parse statement. Only CREATE TABLE is supported at this time"));
        }

        return CreateTableStmt();
    }

    private CreateTableSyntax CreateTableStmt()
    {
        Eat(SqLiteTokenKind.CREATE);
        Eat(SqLiteTokenKind.TABLE);
        // The name must be one token. A qualified name such as main.t fails at the following
        // lparen check.
        var tableName = Eat(SqLiteTokenKind.identifier);
        Eat(SqLiteTokenKind.lparen);
        var columns = new List<ColumnDefSyntax>();
        var finished = false;
        while (!finished)
        {
            // A table constraint such as PRIMARY KEY (a, b) is read past like a column's
            // constraints and adds no column.
            if (Peek().kind is SqLiteTokenKind.CONSTRAINT or SqLiteTokenKind.PRIMARY or SqLiteTokenKind.UNIQUE
                or SqLiteTokenKind.CHECK or SqLiteTokenKind.FOREIGN)
            {
                while (MaybeColumnConstraint() is not null)
                {
                }
            }
            else
            {
                columns.Add(ColumnDef());
            }

            switch (Peek().kind)
            {
                case SqLiteTokenKind.comma:
                    Discard();
                    break;
                case SqLiteTokenKind.rparen:
                    Discard();
                    finished = true;
                    break;
                default:
                    RgcAssertions.Fail(
                        SensitiveString.From($"Expected comma or rparen to delimit column list, but got {Peek()}"));
                    break;
            }
        }

        // The name is wrapped in a one-element array, which the populator reads as Name[0].
        return new CreateTableSyntax(new[] {Name(tableName)}, columns.ToArray());
    }

    private ColumnDefSyntax ColumnDef()
    {
        var columnName = Eat(SqLiteTokenKind.identifier);
        var typeName = TypeName();
        // Constraints are consumed and discarded until a comma or rparen follows.
        while (MaybeColumnConstraint() is not null)
        {
        }

        return new ColumnDefSyntax(Name(columnName), typeName);
    }

    /// <summary>
    /// A quoted name keeps its doubled quotes in the token, so "a""b" is read back as a"b.
    /// </summary>
    private static string Name(SqLiteToken token)
    {
        var text = token.AsMemory().ToString();
        var quote = token.offset > 0 ? token.originalString[token.offset - 1] : ' ';
        return quote is '"' or '`' ? text.Replace(new string(quote, 2), quote.ToString()) : text;
    }

    /// <summary>
    /// The words of the type are kept, joined by one space, and a size is dropped: VARCHAR(20)
    /// yields "VARCHAR", UNSIGNED BIG INT yields "UNSIGNED BIG INT". A column declared without a
    /// type, as SQLite allows, yields null.
    /// </summary>
    private string? TypeName()
    {
        var words = new List<string>();
        while (Peek().kind == SqLiteTokenKind.identifier)
        {
            words.Add(Eat(SqLiteTokenKind.identifier).AsMemory().ToString());
        }

        if (words.Count == 0)
        {
            return null;
        }

        if (Peek().kind == SqLiteTokenKind.lparen)
        {
            // One or two sizes, such as (20) or (10, 2).
            SkipParenthesized();
        }

        return string.Join(" ", words);
    }

    /// <summary>
    /// Reads past one constraint token, or a whole parenthesised part so that the commas in
    /// CHECK (a IN (1, 2)) or REFERENCES p(a, b) don't end the column. NOT NULL, PRIMARY KEY,
    /// DEFAULT 'x' or COLLATE NOCASE are all read this way. Returns null at the comma or rparen
    /// that ends the column.
    /// </summary>
    private ColumnConstraintSyntax? MaybeColumnConstraint()
    {
        switch (Peek().kind)
        {
            case SqLiteTokenKind.comma:
            case SqLiteTokenKind.rparen:
                return null;
            case SqLiteTokenKind.lparen:
                SkipParenthesized();
                return new ColumnConstraintSyntax();
            default:
                Discard();
                return new ColumnConstraintSyntax();
        }
    }

    /// <summary>
    /// Reads past a parenthesised part together with any parts nested in it.
    /// </summary>
    private void SkipParenthesized()
    {
        Eat(SqLiteTokenKind.lparen);
        while (Peek().kind != SqLiteTokenKind.rparen)
        {
            if (Peek().kind == SqLiteTokenKind.lparen)
            {
                SkipParenthesized();
            }
            else
            {
                Discard();
            }
        }

        Eat(SqLiteTokenKind.rparen);
    }

    private SqLiteToken Eat(SqLiteTokenKind expected)
    {
        // Running past the last token throws an index exception rather than a parse error; Peek
        // does the same.
        var peek = _tokens![_tokenOffset];
        RgcAssertions.FailIf(peek.kind != expected,
            SensitiveString.KnownSafe($"Parse error: expected {expected} but got {peek.kind} at offset {peek.offset}"));
        _tokenOffset++;
        return peek;
    }

    /// <summary>
    /// Advances without checking the kind.
    /// </summary>
    private void Discard()
    {
        _tokenOffset++;
    }

    private SqLiteToken Peek(int offset = 0)
    {
        return _tokens![_tokenOffset + offset];
    }
}

internal record ColumnDefSyntax(string Name, string? TypeName);

internal record ColumnConstraintSyntax();

using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// Recursive-descent parser for a single CREATE TABLE statement. It supports columns with a name, a
/// type with an optional single size, and the constraints NOT NULL, PRIMARY KEY and DEFAULT (...).
/// </summary>
class SqLiteParser
{
    private int _tokenOffset;
    private SqLiteToken[]? _tokens;

    public CreateTableSyntax Parse(SqLiteToken[] tokensToParse)
    {
        _tokens = tokensToParse;
        _tokenOffset = 0;
        // Checks the first token early so other statement kinds get an unsupported-option error
        // instead of a parse assertion.
        if (Peek().kind != SqLiteTokenKind.CREATE)
        {
            throw new GaltetorException(ErrorCode.UnsupportedOption,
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
        // Every entry in the list is parsed as a column. A table constraint such as PRIMARY KEY
        // (a, b) fails, because PRIMARY is not an identifier.
        while (!finished)
        {
            columns.Add(ColumnDef());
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
                    GaltetorAssertions.Fail(
                        SensitiveString.From($"Expected comma or rparen to delimit column list, but got {Peek()}"));
                    break;
            }
        }

        // The name is wrapped in a one-element array, which the populator reads as Name[0].
        return new CreateTableSyntax(new[] {tableName.AsMemory().ToString()}, columns.ToArray());
    }

    private ColumnDefSyntax ColumnDef()
    {
        var columnName = Eat(SqLiteTokenKind.identifier);
        // A type is required here; a column with no type fails inside TypeName.
        var typeName = TypeName();
        // Constraints are consumed and discarded until a comma or rparen follows.
        while (MaybeColumnConstraint() is not null)
        {
        }

        return new ColumnDefSyntax(columnName.AsMemory().ToString(), typeName.AsMemory().ToString());
    }

    /// <summary>
    /// Only the first identifier is kept. VARCHAR(20) yields "VARCHAR", and the size is dropped.
    /// </summary>
    private SqLiteToken TypeName()
    {
        var name = Eat(SqLiteTokenKind.identifier);
        if (Peek().kind == SqLiteTokenKind.lparen)
        {
            Eat(SqLiteTokenKind.lparen);
            // Exactly one number is accepted, so DECIMAL(10,2) fails at the comma.
            Eat(SqLiteTokenKind.number);
            Eat(SqLiteTokenKind.rparen);
        }

        return name;
    }

    private ColumnConstraintSyntax? MaybeColumnConstraint()
    {
        var token = Peek();
        switch (token.kind)
        {
            case SqLiteTokenKind.comma:
            case SqLiteTokenKind.rparen:
                return null;
            case SqLiteTokenKind.NOT:
                Eat(SqLiteTokenKind.NOT);
                Eat(SqLiteTokenKind.NULL);
                return new ColumnConstraintSyntax();
            case SqLiteTokenKind.PRIMARY:
                Eat(SqLiteTokenKind.PRIMARY);
                Eat(SqLiteTokenKind.KEY);
                return new ColumnConstraintSyntax();
            case SqLiteTokenKind.DEFAULT:
                Eat(SqLiteTokenKind.DEFAULT);
                // The default value must be in parentheses, for example DEFAULT ('x') or DEFAULT
                // (f('x')).
                Eat(SqLiteTokenKind.lparen);
                Expr();
                Eat(SqLiteTokenKind.rparen);
                return new ColumnConstraintSyntax();
            default:
                throw GaltetorAssertions.UnhandledException(
                    SensitiveString.From($"Unexpected token in place of column constraint: {Peek()}"));
        }
    }

    /// <summary>
    /// Accepts a function call or a single-quoted string. Any other token is left unconsumed.
    /// </summary>
    private void Expr()
    {
        var token = Peek();
        switch (token.kind)
        {
            case SqLiteTokenKind.identifier:
                Eat(SqLiteTokenKind.identifier);
                Eat(SqLiteTokenKind.lparen);
                var needComma = false;
                while (true)
                {
                    if (needComma)
                    {
                        Eat(SqLiteTokenKind.comma);
                        Expr();
                    }
                    Expr();
                    needComma = true;
                    if (Peek().kind != SqLiteTokenKind.comma)
                    {
                        break;
                    }
                }
                Eat(SqLiteTokenKind.rparen);
                return;
                case SqLiteTokenKind.singleQuoteStr:
                    Eat(SqLiteTokenKind.singleQuoteStr);
                    return;
        }
    }

    private SqLiteToken Eat(SqLiteTokenKind expected)
    {
        // Running past the last token throws an index exception rather than a parse error; Peek
        // does the same.
        var peek = _tokens![_tokenOffset];
        GaltetorAssertions.FailIf(peek.kind != expected,
            SensitiveString.KnownSafe($"Parse error: expected {expected} but got {peek.kind} at offset {peek.offset}"));
        _tokenOffset++;
        return peek;
    }

    /// <summary>
    /// Advances without checking the kind. It is only called after Peek has confirmed it.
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

internal record ColumnDefSyntax(string Name, string TypeName);

internal record ColumnConstraintSyntax();

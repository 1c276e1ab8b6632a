/*
 * Immutable lexer token holding its type, its start and end positions in the script, and its text,
 * which is null for BOF, EOF and multi-char operators.
 */
namespace ZalriLio.GarvoRia.Mysql.Lexing;

public readonly struct Token(SqlTokenType type, ScriptPosition start, ScriptPosition end, string? text)
{
    public SqlTokenType Type { get; } = type;
    public ScriptPosition Start { get; } = start;
    public ScriptPosition End { get; } = end;
    public string? Text { get; } = text;

    public override string ToString()
    {
        return $"{Type} [{Text}]";
    }
}

namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// A stretch of the statement text: length characters from offset, read as the given kind.
/// </summary>
struct SqLiteToken
{
    public string originalString;
    public int offset;
    public int length;
    public SqLiteTokenKind kind;

    public ReadOnlyMemory<char> AsMemory() => originalString.AsMemory(offset, length);

    public override string ToString() => $"{kind} '{AsMemory()}' at offset {offset}";
}

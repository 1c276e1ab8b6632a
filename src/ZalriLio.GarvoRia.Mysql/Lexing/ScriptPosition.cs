/*
 * Line, column and character offset of a place in lexed text; ToString shows only (line,column).
 */
namespace ZalriLio.GarvoRia.Mysql.Lexing
{
    public struct ScriptPosition
    {
        public ScriptPosition(int line, int column, int offset)
        {
            Line = line;
            Column = column;
            Offset = offset;
        }

        public int Line { get; }
        public int Column { get; }
        public int Offset { get; }

        public override string ToString()
        {
            return $"({Line},{Column})";
        }
    }
}

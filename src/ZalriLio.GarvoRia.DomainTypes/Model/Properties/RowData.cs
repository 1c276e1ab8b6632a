/*
 * Stores a table as one flat row-major array of cells plus column names; row r occupies cells
 * r*NumCols through r*NumCols+NumCols-1.
 */
using System;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Properties;

public readonly struct RowData
{
    public RowData(string[] columnNames, string[] data)
    {
        ColumnNames = columnNames;
        InternalData = data;
    }

    public Span<string> GetRowAsSpan(int row) => new(InternalData, row * NumCols, NumCols);
    public Memory<string> GetRowAsMemory(int row) => new (InternalData, row * NumCols, NumCols);
    /// <summary>
    /// With no columns the row count is 0, which avoids dividing by zero; e.g. 6 cells over 3
    /// columns gives 2 rows.
    /// </summary>
    public int NumRows => NumCols == 0 ? 0 : InternalData.Length / NumCols;
    public int NumCols => ColumnNames.Length;
    public string[] ColumnNames { get; }
    
    public string[] InternalData { get; }

    public static RowData Empty(string[] columns) => new(columns, Array.Empty<string>());
}

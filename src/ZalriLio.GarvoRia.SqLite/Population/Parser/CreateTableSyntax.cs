namespace ZalriLio.GarvoRia.SqLite.Population.Parser;

/// <summary>
/// Name holds the table name as its single element.
/// </summary>
internal record CreateTableSyntax(string[] Name, ColumnDefSyntax[] Columns);

using System.Data;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// A thing that aligns data sources...
/// </summary>
public interface IRowMappingProvider
{
    /// <summary>
    /// Provides a stream of rows from the source and target data, aligned...
    /// </summary>
    /// <param name="columnMappings">May provide multiple columns for the source to allow mapping of columns across database schemas..</param>
    IEnumerable<(RowMapping mappings, ColumnMappings columnMappings)> GetRows(
        IDataReader source,
        IDataReader target,
        ColumnMappings columnMappings
    );
}

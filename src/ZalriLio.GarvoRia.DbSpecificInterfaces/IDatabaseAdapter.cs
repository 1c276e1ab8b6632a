using System.Data;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// Every call takes raw SQL text with no parameter argument, so any values must already be in the
/// string.
/// </summary>
public interface IDatabaseAdapter
{
    /// <summary>
    ///     Query the database using with a SQL statement and return a number of records
    /// </summary>
    /// <param name="sql">SQL statement</param>
    /// <typeparam name="T">Type into which the results will be mapped</typeparam>
    /// <returns>A collection of T objects read from the database</returns>
    Task<IEnumerable<T>> QueryAsync<T>(string sql);

    /// <summary>
    ///     Execute some SQL statement(s)
    /// </summary>
    /// <param name="sql">SQL statement</param>
    Task ExecuteAsync(string sql);

    /// <summary>
    ///     Query the database using with a SQL statement and return a reader over the results. Column names are used as field
    ///     names.
    /// </summary>
    /// <param name="sql">SQL statement</param>
    /// <returns>The records read from the database as an IDataReader, where field names are columns names.</returns>
    Task<IDataReader> QueryReaderAsync(string sql);

    /// <summary>
    /// Empty nested record, referenced as IDatabaseAdapter.PlaceholderDapperRow.
    /// </summary>
    public record PlaceholderDapperRow;
}

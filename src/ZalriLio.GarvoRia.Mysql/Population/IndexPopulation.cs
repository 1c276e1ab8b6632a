/*
 * Turns catalog index rows into index objects. PopulateIndexes runs the provider's index query and
 * maps each row to an IndexRow. FindIndexes then groups the rows by schema, table and index name.
 * Each group takes its type, uniqueness and comment from its first row, and every row in it
 * becomes a column through MakeColumn.
 */
using Dapper;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.Population;

public static class IndexPopulation
{
    public static async Task<DatabaseObjectList> PopulateIndexes(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection)
    {
        var query = catalogQueryProvider.IndexesQuery();
        var indexes = await connection.QueryAsync<IndexRow>(query);
        return FindIndexes(indexes);
    }
    
    private static DatabaseObjectList FindIndexes(IEnumerable<IndexRow> allIndexRows)
    {
        // Grouping keeps first-appearance order, so each index's columns stay in the order the
        // query returned them.
        var indexes = allIndexRows
            .GroupBy(i => (i.TableSchema, i.TableName, i.IndexName))
            .Select(g => MysqlIndex.Build(
                g.Key.TableSchema,
                g.Key.TableName,
                g.Key.IndexName,
                g.First().IndexType,
                g.First().IsUnique,
                g.First().Comment,
                g.Select(MakeColumn)))
            .ToArray();
        return new DatabaseObjectList(indexes);
    }

    private static MysqlIndex.IndexColumnFromCatalog MakeColumn(IndexRow indexRow)
    {
        // A row without a column name describes an expression key part, which is parenthesised
        // instead of escaped.
        if (indexRow.ColumnName != null)
            return new MysqlIndex.IndexColumnFromCatalog(Escaped(new ObjectName(new[] { indexRow.ColumnName }), null), indexRow.ColumnLength);
        return new MysqlIndex.IndexColumnFromCatalog(AddParensIfNotPresent(indexRow.ColumnExpression), indexRow.ColumnLength);
    }

    private static string AddParensIfNotPresent(string expression)
    {
        const char lParen = '(';
        const char rParen = ')';
        // For example, a+1 becomes (a+1), while (a+1) is returned unchanged.
        return expression is [lParen, .., rParen] ? expression : $"{lParen}{expression}{rParen}";
    }
    
    private sealed record IndexRow
    (
        string TableSchema,
        string TableName,
        string IsUnique,
        string IndexName,
        string ColumnName,
        string ColumnExpression,
        long? ColumnLength,
        string IndexType,
        string Comment
    );
}

/*
 * Builds the CREATE TABLE script for a new table, followed by separate primary key and owner
 * statements when they are set. The body is a PARTITION OF clause for a table with partition info,
 * or a parenthesised column list otherwise. A PARTITION BY clause is appended when the table is
 * itself partitioned.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateTableScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var table = step.ToCreate.AsTable();
        
        // A partition takes its columns from its parent, so no column list is written for it.
        var columns = table.PartitionInfo != null ? PartitionOfPart(table.PartitionInfo) : ListColumns(table.Columns);
        
        var partition = PartitionedByPart(table.PartitionedTableInfo, table.IsPartition);
        
        yield return $"CREATE TABLE {table.Name.Escaped()} {columns}{partition};";

        // The primary key is added in its own statement after the CREATE TABLE has run.
        if (table.PrimaryKey != null)
            yield return CreatePrimaryKeyScripter.Sql(table.PrimaryKey);
            
        if (table.FormattedOwner != null)
            yield return $"ALTER TABLE {table.Name.Escaped()} OWNER TO {table.FormattedOwner};";
    }

    private static string PartitionOfPart(PartitionInfo partitionInfo)
    {
        return $"PARTITION OF {partitionInfo.ParentName.Escaped()}\n{partitionInfo.PartitionBound}";
    }
    
    private static string ListColumns(TableColumn[] columns)
    {
        var formattedColumns = columns.Select(CreateColumnScripter.ColumnDetail);
        return $"(\n    {string.Join(",\n    ", formattedColumns)}\n)";
    }

    private static string PartitionedByPart(PartitionedTableInfo partitionedTableInfo, bool isPartition)
    {
        if (partitionedTableInfo == null) return "";

        var joinedPartitionKey = string.Join(", ", partitionedTableInfo.PartitionKey);
            
        // For a partition, PARTITION BY starts on a new line after its bound clause. For a regular
        // table it follows the closing parenthesis on the same line, for example ") PARTITION BY
        // RANGE (a)". The key expressions are joined with commas.
        return $"{(isPartition ? "\n" : " ")}PARTITION BY {partitionedTableInfo.PartitionStrategy} ({joinedPartitionKey})";

    }

}

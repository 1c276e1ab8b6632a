/*
 * Copies rows between the two tables of a table difference with one INSERT ... SELECT statement.
 * Rows are written into the difference's source name and read from its target name.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class TransferDataTableScripter : ObjectScripter<TransferDataStep>
{
    protected override bool Matches(TransferDataStep step)
    { 
        return step.Difference.ObjectType == PostgresObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(TransferDataStep step, PlanScriptingContext context)
    {
        // Pairs lacking either side are dropped, so the insert and select column lists stay
        // aligned by position.
        var mappedColumns = Table.GetMappedColumns(step.Difference).Where(c => c.Target != null && c.Source != null).ToArray();
        var tableName = step.Difference.SourceName;
        var targetColumns = string.Join(", ", mappedColumns.Select(x => x.Target.Name.Escaped()));
        // OVERRIDING SYSTEM VALUE lets the copied values go into identity columns instead of being
        // generated.
        var identityInsert = "OVERRIDING SYSTEM VALUE";
            
        var sourceColumns = string.Join(", ", mappedColumns.Select(x => x.Source.Name.Escaped()));
        var sourceTable = step.Difference.TargetName;
            
        yield return $"INSERT INTO {tableName.Escaped()} ({targetColumns})\n{identityInsert}\nSELECT {sourceColumns}\nFROM {sourceTable.Escaped()};";
    }
}

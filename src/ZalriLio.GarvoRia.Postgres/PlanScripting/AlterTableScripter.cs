/*
 * Turns an alter step for a table into SQL by rebuilding the source and target table models from
 * the step's difference and comparing their partition info. A change in partition membership
 * becomes an ATTACH PARTITION or DETACH PARTITION statement. An owner change becomes an OWNER TO
 * statement, which is yielded last.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class AlterTableScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        // Only the owner part of the split is used here; the remaining differences are discarded.
        var (ownerDifference, _) = step.ObjectDifference.SplitDifferences("owner");
            
        var sourceObject = step.ObjectDifference.ReconstructSourceObject().AsTable();
        var targetObject = step.ObjectDifference.ReconstructTargetObject().AsTable();
            
        // The source has partition info and the target has none, so the table is attached to the
        // source's parent using the source's bound clause.
        if(RegularTableIsBecomingPartition(sourceObject, targetObject))
        {
            yield return $"ALTER TABLE {sourceObject.PartitionInfo.ParentName.Escaped()} ATTACH PARTITION {sourceObject.Name.Escaped()} {sourceObject.PartitionInfo.PartitionBound};";
        }

        // The target has partition info and the source has none, so the parent name must come from
        // the target side.
        if(PartitionBecomingRegularTable(sourceObject, targetObject))
        {
            yield return $"ALTER TABLE {targetObject.PartitionInfo.ParentName.Escaped()} DETACH PARTITION {sourceObject.Name.Escaped()};";
        }
            
        // The statement is applied to the target's name but takes the owner from the source.
        if(ownerDifference.DifferenceType != DifferenceType.Equal)
        {   
            yield return $"ALTER TABLE {targetObject.Name.Escaped()} OWNER TO {sourceObject.FormattedOwner};";
        }
    }
        
    private static bool PartitionBecomingRegularTable(Table sourceObject, Table targetObject)
    {
        return sourceObject.PartitionInfo == null && targetObject.PartitionInfo != null;
    }

    private static bool RegularTableIsBecomingPartition(Table sourceObject, Table targetObject)
    {
        return sourceObject.PartitionInfo != null && targetObject.PartitionInfo == null;
    }
}

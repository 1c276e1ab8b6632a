using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropTableScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == PostgresObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var databaseLevelProperties =
            new DatabaseProperties(context.DatabaseLevelProperties.ReconstructTargetProperty("database level properties").AsPropertyDictionary());
        
        // The flavor is read from the target database's properties, because the script runs
        // against that database.
        if (databaseLevelProperties.PostgresFlavor == PostgresFlavor.Yugabyte)
        {
            //YugabyteDB does not currently support the CASCADE flag
            //In the mean time, we use the TRUNCATE command, or we will get a dependency error, https://github.com/yugabyte/yugabyte-db/issues/2795
            //It's temporary, so we use a hard-code yugabyte check
            yield return "TRUNCATE TABLE " + step.ToDrop.FullName.Escaped() + ";";  
        }
            
        // This statement is emitted for every flavor. On Yugabyte it follows the TRUNCATE above.
        yield return "DROP TABLE " + step.ToDrop.FullName.Escaped() + ";";
    }
}

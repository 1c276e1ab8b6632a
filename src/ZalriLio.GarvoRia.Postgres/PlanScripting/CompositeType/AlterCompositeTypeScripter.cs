/*
 * Scripts an alter step for a composite type, which here covers ownership alone. When the owner
 * part of the difference is not equal, one ALTER TYPE ... OWNER TO statement is yielded; otherwise
 * no statement is yielded.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType
{
    public class AlterCompositeTypeScripter : ObjectScripter<AlterStep>
    {
        protected override bool Matches(AlterStep step)
        {
            return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTCompositeType;
        }
        protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
        {
            var (ownerDifference, _) = step.ObjectDifference.SplitDifferences("owner");
            // The owner comes from the source side of the owner-only difference, and the statement
            // is applied to the target name.
            if (ownerDifference.DifferenceType != DifferenceType.Equal)
                yield return $"ALTER TYPE {step.ObjectDifference.TargetName.Escaped()} OWNER TO {ownerDifference.ReconstructSourceObject().AsCompositeType().FormattedOwner};";
        }
    }
}

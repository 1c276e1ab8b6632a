/*
 * Turns an alter step on a Postgres enum type into SQL, where only an owner change is allowed. The
 * difference is split into the owner property and everything else, and any change outside the
 * owner fails an assertion. An owner change yields one ALTER TYPE ... OWNER TO statement built
 * from the reconstructed source object.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class AlterEnumScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTEnum;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var (ownerDifference, valuesDifference) = step.ObjectDifference.SplitDifferences(
            "owner"
        );
        // Changes to the enum's values are expected to have been planned as a rebuild, so reaching
        // this point with one is treated as an internal error and is not scripted.
        RgcAssertions.FailIf(
            valuesDifference.DifferenceType != DifferenceType.Equal,
            SensitiveString.From($"Enum types other than owner changes should have caused a rebuild.")
        );
        if (ownerDifference.DifferenceType != DifferenceType.Equal)
        {
            // The owner written is the source-side value, taken from the whole reconstructed
            // object rather than from the owner difference alone.
            var e = ownerDifference.ReconstructSourceObject().AsEnum();
            yield return $"ALTER TYPE {e.Name.Escaped()} OWNER TO {e.FormattedOwner};";
        }
    }
}

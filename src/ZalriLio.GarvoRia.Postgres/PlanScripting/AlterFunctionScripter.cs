/*
 * Scripts an alter step on a Postgres function by splitting its difference into the owner property
 * and the rest, and reusing CreateFunctionScripter's static builders for both parts. A change
 * outside the owner re-emits the whole definition as CREATE OR REPLACE FUNCTION, and an owner
 * change adds ALTER FUNCTION ... OWNER TO.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class AlterFunctionScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTFunction;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var (ownerDifference, definitionDifference) = step.ObjectDifference.SplitDifferences(
            "owner"
        );
        var sourceObject = step.ObjectDifference.ReconstructSourceObject().AsFunction();
        // Both statements are built from the source-side function. When both parts differ, the
        // replacement definition is yielded before the owner change.
        if (definitionDifference.DifferenceType != DifferenceType.Equal)
            yield return CreateFunctionScripter.Sql(sourceObject, true);
        if (ownerDifference.DifferenceType != DifferenceType.Equal)
            yield return CreateFunctionScripter.AlterOwner(sourceObject);
    }
}

/*
 * Turns a procedure alter step into Postgres statements by splitting the difference into its owner
 * part and everything else. A changed definition is rescripted as CREATE OR REPLACE, and a changed
 * owner adds an ALTER PROCEDURE ... OWNER TO. When both differ, the replace comes first.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class AlterProcedureScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step) =>
        step.ObjectDifference.ObjectType == PostgresObjectTypes.OTProcedure;

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var (ownerDifference, definitionDifference) = step.ObjectDifference.SplitDifferences("owner");
        // Both statements are built from the source side of the difference.
        var sourceProcedure = step.ObjectDifference.ReconstructSourceObject().AsProcedure();

        if (definitionDifference.DifferenceType is not DifferenceType.Equal)
        {
            yield return CreateProcedureScripter.Sql(sourceProcedure, true);
        }

        if (ownerDifference.DifferenceType is not DifferenceType.Equal)
        {
            yield return CreateProcedureScripter.AlterOwner(sourceProcedure);
        }
    }
}

/*
 * Scripts an altered view from its reconstructed source definition. Any change other than the
 * owner rebuilds the view with CREATE OR REPLACE. An owner change adds an ALTER ... OWNER TO
 * statement, yielded after the rebuild.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.View
{
    internal sealed class AlterViewScripter : ObjectScripter<AlterStep>
    {
        protected override bool Matches(AlterStep step)
        {
            return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTView;
        }

        protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
        {
            var source = step.ObjectDifference.ReconstructSourceObject().AsView();

            // Splitting off the owner lets an owner-only change skip the rebuild, and lets a
            // definition-only change skip the owner statement.
            var (ownerDifference, remaining) = step.ObjectDifference.SplitDifferences("owner");

            if (remaining.DifferenceType != DifferenceType.Equal)
            {
                yield return  CreateViewScripter.Sql(source, orReplace: true);
            }
            
            if (ownerDifference.DifferenceType != DifferenceType.Equal)
            {                    
                yield return CreateViewScripter.AlterOwner(source, context);
            }
        }
    }
}

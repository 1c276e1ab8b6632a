/*
 * Scripts a dropped view as one DROP statement. The qualifier depends on whether the view is
 * materialized, because PostgreSQL's DROP VIEW does not drop a materialized view.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.View;

public class DropViewScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType)
    {
        return subType.ToDrop.ObjectType == PostgresObjectTypes.OTView;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var typeQualifier = step.ToDrop.AsView().IsMaterialized ? "MATERIALIZED VIEW" : "VIEW";
            
        yield return $"DROP {typeQualifier} {step.ToDrop.FullName.Escaped()};";
    }
}

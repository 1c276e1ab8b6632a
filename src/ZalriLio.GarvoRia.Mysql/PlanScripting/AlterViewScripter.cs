/*
 * Scripts a changed view as one CREATE OR REPLACE VIEW statement, built from the object returned
 * by ReconstructSourceObject and passed through the shared CreateViewScripter.CreateView builder.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class AlterViewScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step) => step.ObjectDifference.ObjectType == MysqlObjectTypes.OTView;

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var view = step.ObjectDifference.ReconstructSourceObject().AsView();
        yield return CreateViewScripter.CreateView(view, context, orReplace: true);
    }
}

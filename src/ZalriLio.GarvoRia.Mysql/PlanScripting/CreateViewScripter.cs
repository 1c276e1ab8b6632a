/*
 * Produces the CREATE VIEW statement for a view create step. CreateView is also called by
 * AlterViewScripter with orReplace set to true.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateViewScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == MysqlObjectTypes.OTView;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var view = step.ToCreate.AsView();
        yield return CreateView(view, context);
    }

    internal static string CreateView(View view, PlanScriptingContext context, bool orReplace = false)
    {
        // Each optional part starts with a space, which keeps the words separated when the part is
        // present. When it is empty, CREATE sits directly before the next word.
        var orReplacePart = orReplace ? " OR REPLACE" : "";
        var securityType = OptionalString.Optional($" SQL SECURITY {view.SecurityType}");
        // The view body goes through MaybeRemoveSchemasInObjectText, so the scripting context
        // decides whether schema qualifiers inside the query text are kept.
        var viewText = view.Text.MaybeRemoveSchemasInObjectText(context);
        return $"CREATE{orReplacePart}{securityType} VIEW {MysqlNameEscaping.Escaped(view.Name, context)} AS {viewText};";
    }
}

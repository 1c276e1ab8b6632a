/*
 * Produces the SQL for a new view. It writes a CREATE VIEW statement with column names, kind
 * prefix, WITH options and query text, then an owner statement when an owner is set.
 * AlterViewScripter also calls Sql, with orReplace true, and AlterOwner.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.View
{
    internal sealed class CreateViewScripter : ObjectScripter<CreateStep>
    {
        protected override bool Matches(CreateStep step)
        {
            return step.ToCreate.ObjectType == PostgresObjectTypes.OTView;
        }
        protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
        {
            var view = step.ToCreate.AsView();
            
            yield return Sql(view, false);
            
            if (view.FormattedOwner != null)
                yield return AlterOwner(view, context);
        }

        public static string Sql(Model.View view, bool orReplace)
        {
            var columnsName = ScriptingHelpers.ScriptColumns(view.Columns.Select(x=> x.Name).ToArray());
            
            // A null or empty option list writes no WITH clause; options a and b give " WITH (a,
            // b)".
            var optionsScript = view.Options?.Any() == true ? " WITH (" + string.Join(", ", view.Options) + ")" : "";
            var orReplaceScript = orReplace ? "OR REPLACE " : "";
            
            // The view's kind is placed before VIEW through OptionalString.Optional, and the query
            // text is appended as stored.
            return $"CREATE {orReplaceScript}{OptionalString.Optional($"{view.Kind} ")}VIEW {view.Name.Escaped()} ({columnsName}){optionsScript} AS {view.Text}";
        }

        public static string AlterOwner(Model.View view, PlanScriptingContext context)
        {
           // The flavor is read from the target side of the database-level properties carried by
           // the context.
           var databaseLevelProperties = new DatabaseProperties(context.DatabaseLevelProperties.ReconstructTargetProperty("database level properties").AsPropertyDictionary());
             
             // YugabyteDB creates all views, including materialized views, as tables
             // ALTER TABLE on a view would break, since YugabyteDB wouldn't recognise this as a view
             // To work around this, we can hard-code in the `TABLE` qualifier which YugabyteDB uses
             var viewTypeQualifier = databaseLevelProperties.PostgresFlavor switch
             {
                 PostgresFlavor.Yugabyte => "TABLE /* VIEW */",
                 _ => view.IsMaterialized ? "MATERIALIZED VIEW" : "VIEW",
             };
             
             // On other flavors the qualifier follows IsMaterialized, because PostgreSQL's ALTER
             // VIEW does not apply to a materialized view.
             return $"ALTER {viewTypeQualifier} {view.Name.Escaped()} OWNER TO {view.FormattedOwner};";
        }
    }
}

/*
 * Turns an alter step on a table into a single ALTER TABLE statement built from the table's
 * changed properties. Matches picks table steps by object type alone. Sql keeps only the property
 * differences that are not Equal, maps each one to zero or more clauses, and joins the clauses
 * with spaces after the escaped target name.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class AlterTableScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == MysqlObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        // A changed comment becomes COMMENT = with the source-side value, so a removed comment
        // gives COMMENT = ''. A columns difference adds no clause here. Any other changed property
        // throws instead of being silently skipped.
        var clauses = step.ObjectDifference.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).SelectMany(
            IEnumerable<string> (x) => x.Key.Name switch
            {
                "comment" => new[] { "COMMENT = " + ScriptingHelper.EscapeStringLiteral(((StringPropertyDifference)x.Value).ValueInSource?.String ?? "") },
                "columns" => new string[] { },
                _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"Don't know how to script property {x.Key} in mysql table"))
            }
        );
        yield return $"ALTER TABLE {step.ObjectDifference.TargetName.Escaped()} {string.Join(" ", clauses)};";
    }
}

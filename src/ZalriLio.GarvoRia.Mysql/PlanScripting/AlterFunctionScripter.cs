using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

/// <summary>
/// Functions and procedures alike: the comment-only changes that MysqlRebuildDecider lets them alter
/// in place.
/// </summary>
public class AlterFunctionScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == MysqlObjectTypes.OTFunction
               || step.ObjectDifference.ObjectType == MysqlObjectTypes.OTProcedure;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var routine = step.ObjectDifference.ObjectType == MysqlObjectTypes.OTProcedure ? "PROCEDURE" : "FUNCTION";
        // Only properties that differ are scripted, and the only one handled is the comment, which
        // takes its value from the source side (a removed comment becomes COMMENT ''). Any other
        // changed property throws rather than producing an incomplete ALTER.
        var clauses = step.ObjectDifference.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).Select(
            propertyDifference =>
                propertyDifference.Key.Name switch
                {
                    "comment" => "COMMENT " + ScriptingHelper.EscapeStringLiteral(((StringPropertyDifference)propertyDifference.Value).ValueInSource?.String ?? ""),
                    _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"Don't know how to script property {propertyDifference.Key} in mysql {SensitiveString.KnownSafe(routine.ToLowerInvariant())}"))
                }
        );
        // The target name is escaped without the context, so the schema name is kept even when the
        // options ask for it to be left out.
        yield return $"ALTER {routine} {step.ObjectDifference.TargetName.Escaped()} {string.Join(" ", clauses)};";
    }
}

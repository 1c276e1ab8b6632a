/*
 * Scripts a CREATE FUNCTION statement for a create step whose object is a MySQL function. Each
 * parameter is an escaped name followed by its datatype, and the parameters are joined with
 * commas. The RETURNS type and the optional characteristics follow, each passed through
 * OptionalString.OptionalLine. The stored body text comes last, with a closing semicolon.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateFunctionScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == MysqlObjectTypes.OTFunction;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var function = step.ToCreate.AsFunction();
        // Each parameter name is wrapped in a one-part ObjectName so it goes through the same
        // escaping as object names, without the context's schema handling.
        var parameters = string.Join(", ", function.Parameters.Select(x => new ObjectName(new[] { x.Name }).Escaped() + " " + x.Datatype));
        // The function name is escaped with the context, unlike the parameter names. The body goes
        // through MaybeRemoveSchemasInObjectText, which returns it unchanged unless
        // OmitSchemaNames is set.
        yield return
            $"CREATE FUNCTION {function.Name.Escaped(context)} ({parameters})\n" + $"RETURNS {function.ReturnType}"
            + OptionalString.OptionalLine($"COMMENT {ScriptingHelper.EscapeStringLiteral(function.Comment)}")
            + OptionalString.OptionalLine(function.Deterministic)
            + OptionalString.OptionalLine(function.DataAccess)
            + OptionalString.OptionalLine($"SQL SECURITY {function.SecurityType}")
            + "\n"
            + TextObjectUtils.MaybeRemoveSchemasInObjectText(function.Text, context)
            + ";";
    }
}

/*
 * Scripts a CREATE PROCEDURE statement for a procedure create step. It follows the same layout as
 * function creation, except that there is no RETURNS line and each parameter starts with its mode.
 * Characteristics pass through OptionalString.OptionalLine, and the body passes through schema
 * stripping before the closing semicolon.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateProcedureScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == MysqlObjectTypes.OTProcedure;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var procedure = step.ToCreate.AsProcedure();
        // Each parameter is its mode, its escaped name and its datatype, separated by spaces. For
        // example, mode IN, name p and type INT give IN, then the escaped p, then INT.
        var parameters = string.Join(", ", procedure.Parameters.Select(x => $"{x.Mode} {new ObjectName(new[] { x.Name }).Escaped()} {x.Datatype}"));
        // The procedure name is escaped with the context. The body is placed on a new line after
        // the characteristics.
        yield return
            $"CREATE PROCEDURE {procedure.Name.Escaped(context)} ({parameters})"
            + OptionalString.OptionalLine($"COMMENT {ScriptingHelper.EscapeStringLiteral(procedure.Comment)}")
            + OptionalString.OptionalLine(procedure.Deterministic)
            + OptionalString.OptionalLine(procedure.DataAccess)
            + OptionalString.OptionalLine($"SQL SECURITY {procedure.SecurityType}")
            + "\n"
            + TextObjectUtils.MaybeRemoveSchemasInObjectText(procedure.Text, context)
            + ";";
    }
}

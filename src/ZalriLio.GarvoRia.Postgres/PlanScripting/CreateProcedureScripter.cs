/*
 * Builds CREATE PROCEDURE text, optionally as CREATE OR REPLACE, and an ALTER PROCEDURE ... OWNER
 * TO statement. The alter and privilege scripters reuse these static builders. For a create step,
 * the owner change follows the create only when an owner is set.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class CreateProcedureScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) =>
        step.ToCreate.ObjectType == PostgresObjectTypes.OTProcedure;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var procedure = step.ToCreate.AsProcedure();

        yield return Sql(procedure, false);

        if (procedure.FormattedOwner is not null)
        {
            yield return AlterOwner(procedure);
        }
    }

    public static string Sql(Procedure procedure, bool orReplace)
    {
        var name = procedure.Name;
        // The body is wrapped in $_$ dollar quoting rather than a quoted string literal.
        return
            $@"CREATE {(orReplace ? "OR REPLACE " : "")}PROCEDURE {name.Escaped()}({Args(procedure.Arguments, true)})
LANGUAGE {procedure.Language}
AS $_${procedure.Text}$_$;";
    }

    public static string AlterOwner(Procedure procedure) =>
        $@"ALTER PROCEDURE {procedure.Name.Escaped()}({Args(procedure.Arguments, false)}) OWNER TO {procedure.FormattedOwner};";

    /// <summary>
    /// Formats each argument as its mode, optional name and type, plus a default clause passed
    /// through Optional, joined by commas. For example, mode IN, name x, type integer and default 1
    /// give IN x integer DEFAULT 1. Signatures that identify an existing procedure pass false to
    /// omit defaults.
    /// </summary>
    internal static string Args(Procedure.Argument[] args, bool includeDefault = true) => string.Join(", ",
        args.Select(arg =>
        {
            var name = string.IsNullOrEmpty(arg.Name.ToString())
                ? "" : " " + arg.Name.Escaped();
            var type = " " + arg.FormattedType;
            var defaultArg = includeDefault
                ? Optional($" DEFAULT {arg.Default}")
                : "";

            return arg.Mode + name + type + defaultArg;
        }));
}

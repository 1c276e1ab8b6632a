/*
 * Builds SQL for Postgres functions and exposes static builders that AlterFunctionScripter reuses.
 * A create step yields the definition without OR REPLACE, then an owner change when an owner is
 * set. Sql assembles the name, arguments, return type, language, optional volatility and body.
 * AlterOwner names the function by name plus argument signature, and Args renders that list,
 * including defaults only when asked.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class CreateFunctionScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTFunction;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var function = step.ToCreate.AsFunction();
        yield return Sql(function, false);
        if (function.FormattedOwner != null) yield return AlterOwner(function);
    }

    public static string Sql(Function function, bool orReplace)
    {
        var nameWithoutArguments = function.NameWithoutArguments;
        var binaryName = Optional($"{ScriptingHelpers.EscapeStringLiteral(function.BinaryName)}, ");
        // When Optional leaves binaryName empty, the body is dollar-quoted as $_$...$_$ so its
        // text needs no escaping. Otherwise the body is escaped as a string literal after the
        // binary name, giving Postgres's AS 'file', 'symbol' form.
        var bodyText = binaryName == ""
            ? "$_$" + function.Text + "$_$"
            : ScriptingHelpers.EscapeStringLiteral(function.Text);
        var volatility = OptionalLine(function.Volatility);

        return $"CREATE {(orReplace ? "OR REPLACE " : "")}FUNCTION "
               + $"{nameWithoutArguments.Escaped()}({Args(function.Arguments)})"
               + $"\nRETURNS {function.ReturnType}"
               + $"\nLANGUAGE {function.Language}{volatility}"
               + $"\nAS {binaryName}{bodyText};";
    }

    public static string AlterOwner(Function function)
    {
        // Defaults are excluded because ALTER FUNCTION identifies the function only by its
        // argument types and does not accept DEFAULT clauses.
        return $"ALTER FUNCTION {function.NameWithoutArguments.Escaped()}({Args(function.Arguments, false)})"
               + $" OWNER TO {function.FormattedOwner};";
    }

    internal static string Args(Function.Argument[] args, bool includeDefault = true)
    {
        return string.Join(
            ", ",
            args.Select(
                arg =>
                {
                    // An unnamed argument contributes only mode and type. For example, mode IN, an
                    // empty name and type integer give "IN integer".
                    var name = string.IsNullOrEmpty(arg.Name.ToString()) ? "" : " " + arg.Name.Escaped();
                    var type = " " + arg.FormattedType;
                    var mode = arg.Mode;
                    var defaultValue = includeDefault ? Optional($" DEFAULT {arg.Default}") : "";
                    return $"{mode}{name}{type}{defaultValue}";
                }
            )
        );
    }
}

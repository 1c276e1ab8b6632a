/*
 * Scripts a procedure drop step as a single DROP PROCEDURE statement.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropProcedureScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType) =>
        subType.ToDrop.ObjectType == PostgresObjectTypes.OTProcedure;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // The full name goes through FormatFunctionName rather than Escaped, and the statement is
        // returned as a one-element array instead of through yield.
        return new[] { "DROP PROCEDURE " + step.ToDrop.FullName.FormatFunctionName() + ";" };
    }
}

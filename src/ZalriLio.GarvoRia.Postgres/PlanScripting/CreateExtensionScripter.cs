/*
 * Scripts creation of a Postgres extension as one CREATE EXTENSION statement that states both the
 * schema and the version, with the version as an escaped string literal. Nothing is left to the
 * server's default schema or default version.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateExtensionScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTExtension;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var extension = step.ToCreate.AsExtension();
        yield return $"CREATE EXTENSION {extension.Name.Escaped()} "
                     + $"WITH SCHEMA {extension.Schema.Escaped()} "
                     + $"VERSION {ScriptingHelpers.EscapeStringLiteral(extension.Version)};";
    }
}

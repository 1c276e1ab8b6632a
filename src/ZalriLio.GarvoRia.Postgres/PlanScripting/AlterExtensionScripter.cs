/*
 * Scripts changes to an existing Postgres extension one property at a time. Each changed,
 * string-valued property difference becomes one ALTER EXTENSION statement on the target name. The
 * new value comes from the source side, and only version and schema are understood.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class AlterExtensionScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step)
    {
        return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTExtension;
    }

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        // Equal properties, and differences that are not StringPropertyDifference, produce
        // nothing. ToList runs SqlFor at once, so an unhandled key throws when Sql is called, not
        // when the result is later enumerated.
        return step.ObjectDifference.Properties
            .Where(x => x.Value.DifferenceType == DifferenceType.Different && x.Value is StringPropertyDifference)
            .Select(x => SqlFor(step.ObjectDifference.TargetName, x.Key.Name, (StringPropertyDifference)x.Value))
            .ToList();
    }

    private string SqlFor(
        ObjectName name, string key, StringPropertyDifference prop)
    {
        // For version, the source string goes in as an escaped string literal. For schema, the
        // same value is read as an object name and escaped as an identifier. Any other key throws
        // as unhandled.
        return key switch
        {
            "version" => $"ALTER EXTENSION {name.Escaped()} "
                         + $"UPDATE TO {ScriptingHelpers.EscapeStringLiteral(prop.ValueInSource.String)};",
            "schema" => $"ALTER EXTENSION {name.Escaped()} "
                        + $"SET SCHEMA {prop.ValueInSource.AsObjectName().Escaped()};",
            _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"Unhandled extension property {key}"))
        };
    }
}

/*
 * Scripts a sequence alter step as at most two statements: one ALTER SEQUENCE that carries every
 * changed string property as a clause, then an owner change. SqlFor maps each non-equal
 * StringPropertyDifference by its key to a clause that holds the source value, and the clauses are
 * joined with spaces. SequenceScriptingHelper builds the owner statement.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.Postgres.Model.PostgresNameEscaping;
using static ZalriLio.GarvoRia.Postgres.PlanScripting.SequenceScriptingHelper;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class AlterSequenceScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep step) => step.ObjectDifference.ObjectType == PostgresObjectTypes.OTSequence;

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        var (ownerDifference, dataDifferences) = step.ObjectDifference.SplitDifferences("owner");
        // Equal properties and non-string differences are filtered out here, so they add no clause
        // and never reach the throwing default of SqlFor.
        var propertyDifferences = dataDifferences.Properties
            .Where(x => x.Value.DifferenceType is not DifferenceType.Equal && x.Value is StringPropertyDifference)
            .Select(x => SqlFor(x.Key.Name, (StringPropertyDifference)x.Value)).ToList();

        // When there are no clauses, no ALTER SEQUENCE is emitted, so an owner-only change yields
        // just the owner statement.
        if (propertyDifferences.Count > 0)
        {
            yield return $@"ALTER SEQUENCE {step.ObjectDifference.SourceName.Escaped()} {string.Join(" ", propertyDifferences)};";
        }

        if (ownerDifference.DifferenceType is not DifferenceType.Equal)
        {
            var sequence = step.ObjectDifference.ReconstructSourceObject().AsSequence();
            yield return AlterOwnerScripter(sequence.FormattedOwner, sequence.Name, context);
        }
    }

    /// <summary>
    /// Builds the clause from the source value. For example, key increment with source value 5
    /// gives INCREMENT 5. The cycle text is passed through unchanged, a null ownedBy becomes OWNED
    /// BY NONE, and any other key throws.
    /// </summary>
    private string SqlFor(string key, StringPropertyDifference prop)
    {
        return key switch
        {
            "type" => $"AS {prop.ValueInSource}",
            "increment" => $"INCREMENT {prop.ValueInSource}",
            "minValue" => $"MINVALUE {prop.ValueInSource}",
            "maxValue" => $"MAXVALUE {prop.ValueInSource}",
            "start" => $"START {prop.ValueInSource}",
            "cache" => $"CACHE {prop.ValueInSource}",
            "cycle" => $"{prop.ValueInSource}",
            "ownedBy" => $"OWNED BY {(prop.ValueInSource?.AsObjectName().Escaped()) ?? "NONE"}",
            _ => throw RgcAssertions.UnhandledException(SensitiveString.From($"Unhandled sequence property {key}"))
        };
    }
}

/*
 * Turns a column's property differences into one PostgreSQL ALTER TABLE statement that holds
 * several ALTER COLUMN actions. Sql splits the target reference into table and column. It then
 * maps each non-equal property difference to an SQL fragment with a sort key, removes duplicates,
 * orders the fragments by key and joins them with commas. Values are always read from the source
 * side of each difference.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class AlterColumnScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep alter)
    {
        return alter.ObjectDifference.ObjectType == PostgresObjectTypes.OTColumn;
    }

    protected override IEnumerable<string> Sql(AlterStep alter, PlanScriptingContext context)
    {
        var (table, columnName) = alter.ObjectDifference.TargetReference.Split(
            PostgresObjectTypes.OTTable,
            PostgresObjectTypes.OTColumn);
        // The type property is read and cast to a string difference even when only other
        // properties changed.
        var type = (StringPropertyDifference)alter.ObjectDifference.Properties["type"];
        var collation = alter.ObjectDifference.Properties.GetValueOrDefault("collation") as StringPropertyDifference;

        // Built once and shared by the type and collation branches, so a change to either one
        // restates both the type and the collation.
        var typeString = $"SET DATA TYPE {type.ValueInSource}{Optional($" COLLATE {collation?.ValueInSource}")}";
        // Sort keys are: type or collation 0, SET NOT NULL and DROP IDENTITY 1, default changes,
        // SET GENERATED and DROP EXPRESSION 5, DROP NOT NULL and ADD IDENTITY 10. Any name and
        // difference pair not listed, such as a generatedAs that is only in the source, throws.
        var alterations = alter.ObjectDifference.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).Select(propertyDifference => propertyDifference.Key.Name switch
        {
            "type" 
                or "collation" => (SQL: typeString, Order: 0),
            "null" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInSource => (SQL: "SET NOT NULL", Order: 1),
            "null" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInTarget => (SQL: "DROP NOT NULL", Order: 10),
            "default" when propertyDifference.Value.DifferenceType is DifferenceType.OnlyInSource or DifferenceType.Different => (SQL: $"SET DEFAULT {((StringPropertyDifference)propertyDifference.Value).ValueInSource}", Order: 5),
            "default" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInTarget => (SQL: "DROP DEFAULT", Order: 5),
            "generatedAsIdentity" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInSource => (SQL: $"ADD GENERATED {((StringPropertyDifference)propertyDifference.Value).ValueInSource} AS IDENTITY", Order: 10),
            "generatedAsIdentity" when propertyDifference.Value.DifferenceType == DifferenceType.Different => (SQL: $"SET GENERATED {((StringPropertyDifference)propertyDifference.Value).ValueInSource}", Order: 5),
            "generatedAsIdentity" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInTarget => (SQL: "DROP IDENTITY", Order: 1),
            "generatedAs" when propertyDifference.Value.DifferenceType == DifferenceType.OnlyInTarget => (SQL: "DROP EXPRESSION", Order: 5),
            _ => throw UnhandledException($"Don't know how to handle {propertyDifference.Value.DifferenceType.ToString().KnownSafe()} {propertyDifference.Key.Name} on column.")
        });

        // Distinct drops the repeat when type and collation both differ, because both give the
        // same tuple. OrderBy is stable, so equal keys keep property order. Example: a changed
        // type plus a null only in source gives ALTER TABLE t ALTER COLUMN c SET DATA TYPE ...,
        // ALTER COLUMN c SET NOT NULL; with t and c escaped.
        var commands = alterations.Distinct().OrderBy(x => x.Order)
            .Select(x => $"ALTER COLUMN {columnName?.Escaped()} {x.SQL}").ToArray();

        // This is empty when every property is Equal, and then the iterator yields nothing.
        if (commands.Any())
            yield return $"ALTER TABLE {table.Escaped()} {string.Join(", ", commands)};";
    }
}

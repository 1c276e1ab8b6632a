/*
 * Builds one ALTER TYPE statement that changes a composite type field's data type and collation.
 * The type and field names come from the field's target reference. Every non-equal property must
 * be type or collation, and any other property name throws. Both map to the same TYPE ... COLLATE
 * fragment, so Distinct reduces them to a single ALTER ATTRIBUTE action.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class AlterCompositeTypeFieldScripter : ObjectScripter<AlterStep>
{
    protected override bool Matches(AlterStep alter)
    {
        return alter.ObjectDifference.ObjectType == PostgresObjectTypes.OTField;
    }

    protected override IEnumerable<string> Sql(AlterStep alter, PlanScriptingContext context)
    {
        var (compositeType, fieldName) = alter.ObjectDifference.TargetReference.Split(
            PostgresObjectTypes.OTCompositeType,
            PostgresObjectTypes.OTField);
        var type = (StringPropertyDifference)alter.ObjectDifference.Properties["type"];
        var collation = alter.ObjectDifference.Properties.GetValueOrDefault("collation") as StringPropertyDifference;

        // Source values are used. The collation part goes through Optional because the collation
        // property may be absent from the difference.
        var typeString = $"TYPE {type.ValueInSource}{Optional($" COLLATE {collation?.ValueInSource}")}";
        var alterations = alter.ObjectDifference.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal)
            .Select(propertyDifference => propertyDifference.Key.Name switch
            {
                "type"
                    or "collation" => typeString,
                _ => throw UnhandledException(
                    $"Don't know how to handle {propertyDifference.Key.Name} on composite type field.")
            });

        var commands = alterations.Distinct().Select(x => $"ALTER ATTRIBUTE {fieldName.Escaped()} {x}");

        yield return $"ALTER TYPE {compositeType.Escaped()} {string.Join(", ", commands)};";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType;

// Scripter that handles deleting a field from a composite type.
// ALTER TYPE test_type DROP ATTRIBUTE a;
internal sealed class DropCompositeTypeFieldScripter : ObjectScripter<DropStep>
{
    // Matches any step that drops a composite type field.
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == PostgresObjectTypes.OTField;

    /// <summary>
    /// Removes one attribute by name; the composite name and the field name are escaped separately.
    /// </summary>
    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var field = step.ToDrop.AsCompositeTypeField();
        yield return $"ALTER TYPE {PostgresNameEscaping.Escaped(field.CompositeName)} DROP ATTRIBUTE {PostgresNameEscaping.Escaped(field.Name)};";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType;

// Scripter that handles adding a field to a composite type.
// ALTER TYPE test_type ADD ATTRIBUTE a text COLLATE "default";
internal sealed class CreateCompositeTypeFieldScripter : ObjectScripter<CreateStep>
{
    // Matches any step that creates a composite type field.
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == PostgresObjectTypes.OTField;

    /// <summary>
    /// Adds one attribute to an existing type, reusing the same name escaping and optional COLLATE
    /// fragment as the full CREATE TYPE.
    /// </summary>
    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var field = step.ToCreate.AsCompositeTypeField();
        yield return $"ALTER TYPE {PostgresNameEscaping.Escaped(field.CompositeName)} ADD ATTRIBUTE {PostgresNameEscaping.Escaped(field.Name)} {field.FormattedType}{Optional($" COLLATE {field.FormattedCollation}")};";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType;

// Scripter that handles the creation of composite types.
internal sealed class CreateCompositeTypeScripter : ObjectScripter<CreateStep>
{
    // Checks for any CreateStep which indicates that a composite type must be created.
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == PostgresObjectTypes.OTCompositeType;

    // Yields the scripts required to create a composite type.
    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var composite = step.ToCreate.AsCompositeType();
        var fields = composite.Fields
            .Select(FieldDetail);
        // Each field goes on its own indented line, so with two fields the statement reads "CREATE
        // TYPE t AS (\n    a int,\n    b text\n);".
        var definition = "\n    " + string.Join(",\n    ", fields) + "\n";

        yield return $"CREATE TYPE {PostgresNameEscaping.Escaped(composite.Name)} AS ({definition});";

        // The owner is only changed when the model carries a formatted owner; otherwise the type
        // keeps the owner of the deploying role.
        if (composite.FormattedOwner is { } owner)
        {
            yield return $"ALTER TYPE {PostgresNameEscaping.Escaped(composite.Name)} OWNER TO {owner};";
        }
    }

    // Formats a field that is contained in a composite type.
    private static string FieldDetail(CompositeTypeField field)
    {
        var name = PostgresNameEscaping.Escaped(field.Name);
        const string space = " ";
        var type = field.FormattedType;
        // Optional drops the whole " COLLATE ..." fragment when there is no collation, so the
        // field line never ends in a bare COLLATE keyword.
        var collation = Optional($" COLLATE {field.FormattedCollation}");

        return $"{name}{space}{type}{collation}";
    }
}

using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType;

// Scripter that handles the dropping of composite types.
internal sealed class DropCompositeTypeScripter: ObjectScripter<DropStep>
{
    // Checks for any DropStep which indicates that a composite type must be dropped.
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == PostgresObjectTypes.OTCompositeType;

    // Drops a composite type.
    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var composite = step.ToDrop.AsCompositeType();
        // The composite name is escaped the same way as on creation, so the dropped name matches
        // the created one.
        yield return "DROP TYPE " + PostgresNameEscaping.Escaped(composite.Name) + ";";
    }
}

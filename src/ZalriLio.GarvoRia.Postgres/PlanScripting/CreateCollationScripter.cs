/*
 * Emits one CREATE COLLATION statement from a collation object. It lists the provider, LC_COLLATE,
 * LC_CTYPE, LOCALE and DETERMINISTIC options in that fixed order inside parentheses.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class CreateCollationScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTCollation;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var collation = step.ToCreate.AsCollation();

        var provider = Optional($"PROVIDER = {collation.Provider}");
        var lcCollate = Optional($"LC_COLLATE = {collation.LcCollate.EscapeStringLiteral()}");
        var lcCType = Optional($"LC_CTYPE = {collation.LcCtype.EscapeStringLiteral()}");
        var locale = Optional($"LOCALE = {collation.Locale.EscapeStringLiteral()}");
        // Only a non-deterministic collation supplies a value here; a deterministic one passes
        // null instead of true.
        var deterministic = Optional($"DETERMINISTIC = {(collation.Deterministic ? null : "false")}");

        // Blank entries are filtered out before joining, so options that were skipped leave no
        // empty slots or extra commas in the list.
        var options = new[]
        {
            provider,
            lcCollate,
            lcCType,
            locale,
            deterministic
        }.Where(x => !string.IsNullOrWhiteSpace(x));

        yield return $"CREATE COLLATION {collation.Name.Escaped()}({string.Join(", ", options)});";
    }
}

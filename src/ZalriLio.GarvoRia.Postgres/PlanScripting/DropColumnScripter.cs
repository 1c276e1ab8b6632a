/*
 * Drops a table column with one ALTER TABLE ... DROP COLUMN statement.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class DropColumnScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.FullName.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // The full name is split into its table and column parts, and each part is escaped on its
        // own rather than as one qualified name.
        var (table, column) = step.ToDrop.FullName.Split(
            PostgresObjectTypes.OTTable,
            PostgresObjectTypes.OTColumn);

        yield return $"ALTER TABLE {table.Escaped()} DROP COLUMN {column.Escaped()};";
    }
}

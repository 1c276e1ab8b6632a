/*
 * Renames a table column with one ALTER TABLE ... RENAME COLUMN statement.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class RenameColumnScripter : ObjectScripter<RenameStep>
{
    protected override bool Matches(RenameStep step)
    {
        return step.NewName.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(RenameStep step, PlanScriptingContext context)
    {
        // The table and the new column name both come from the new name.
        var (table, column) = step.NewName.Split(
            PostgresObjectTypes.OTTable,
            PostgresObjectTypes.OTColumn);

        // Only the column part of the old name is used. Its table part is discarded, so the
        // statement always targets the table named in the new name.
        var (_, oldColumn) = step.OldName.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn);

        yield return $"ALTER TABLE {table.Escaped()} RENAME COLUMN {oldColumn.Escaped()} TO {column.Escaped()};";
    }
}

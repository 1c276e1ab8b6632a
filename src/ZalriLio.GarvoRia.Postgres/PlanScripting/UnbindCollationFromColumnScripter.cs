/*
 * Detaches a column from its collation by restating the column's data type with COLLATE "default"
 * in one ALTER TABLE statement.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class UnbindCollationFromColumnScripter : ObjectScripter<UnbindStep>
{
    protected override bool Matches(UnbindStep step)
    {
        // Applies only when a table column is being unbound from a collation.
        return step.ToUnbind.FullName.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn)
               && step.ToUnbindFrom.Matches(PostgresObjectTypes.OTCollation);
    }

    protected override IEnumerable<string> Sql(UnbindStep step, PlanScriptingContext context)
    {
        var column = step.ToUnbind.AsColumn();

        // The column's own formatted type is repeated unchanged, so only the collation changes.
        yield return $"ALTER TABLE {column.TableName.Escaped()} " +
                     $"ALTER COLUMN {column.Name.Escaped()} " +
                     $"SET DATA TYPE {column.FormattedType} COLLATE \"default\";";
    }
}

/*
 * Turns a rebind step that binds a table column to a collation into one ALTER TABLE statement,
 * which restates the column's type along with its collation.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class BindCollationToColumnScripter : ObjectScripter<RebindStep>
{
    protected override bool Matches(RebindStep step) =>
        step.ToRebind.FullName.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn) &&
        step.ToRebindTo.Matches(PostgresObjectTypes.OTCollation);

    protected override IEnumerable<string> Sql(RebindStep step, PlanScriptingContext context)
    {
        var tableColumn = step.ToRebind.AsColumn();
        // Postgres sets a column collation through ALTER COLUMN ... SET DATA TYPE, so the column's
        // formatted type is repeated before the COLLATE clause.
        yield return $"ALTER TABLE {tableColumn.TableName.Escaped(false)} ALTER COLUMN {tableColumn.Name.Escaped(false)} SET DATA TYPE {tableColumn.FormattedType} COLLATE {tableColumn.FormattedCollation};";
    }
}

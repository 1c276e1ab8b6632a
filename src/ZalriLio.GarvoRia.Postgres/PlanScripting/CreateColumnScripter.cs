/*
 * Adds a new table column with one ALTER TABLE ... ADD COLUMN statement.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateColumnScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        // Matches by the shape of the full name, a column under a table, rather than by object
        // type.
        return step.ToCreate.FullName.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn);
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var column = new TableColumn(step.ToCreate);
        yield return $"ALTER TABLE {column.TableName.Escaped()} ADD COLUMN {ColumnDetail(column)};";
    }

    /// <summary>
    /// Builds the shared column definition text: escaped name and type, then optional COLLATE, null
    /// clause, DEFAULT, identity and stored generated expression, in that order. It is internal
    /// static so other scripters can build the same definition.
    /// </summary>
    internal static string ColumnDetail(TableColumn column)
    {
        return column.Name.Escaped() +
               " " +
               column.FormattedType +
               Optional($" COLLATE {column.FormattedCollation}") +
               Optional($" {column.Null}") +
               Optional($" DEFAULT {column.Default}") +
               Optional($" GENERATED {column.GeneratedAsIdentity} AS IDENTITY") +
               Optional($" GENERATED ALWAYS AS {column.GeneratedAs} STORED");
    }
}

/*
 * Scripts creation of a foreign key as one ALTER TABLE ... ADD CONSTRAINT ... FOREIGN KEY
 * statement on the owning table. The local and referenced column lists are built with
 * ScriptingHelpers.ScriptColumns.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal sealed class CreateForeignKeyScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == PostgresObjectTypes.OTForeignKey;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var fk = step.ToCreate.AsForeignKey();
        var columns = ScriptingHelpers.ScriptColumns(fk.Columns);
        var refColumns = ScriptingHelpers.ScriptColumns(fk.ReferencedColumns);
        // ON UPDATE and ON DELETE each go through Optional. The two column lists must pair up by
        // position, since Postgres matches the nth local column to the nth referenced column.
        var onUpdate = Optional($" ON UPDATE {fk.OnUpdate}");
        var onDelete = Optional($" ON DELETE {fk.OnDelete}");
        yield return $"ALTER TABLE {fk.Table.Escaped()} ADD CONSTRAINT {fk.Name.Escaped()} " +
                     $"FOREIGN KEY ({columns}) REFERENCES {fk.ReferencedTable.Escaped()} " +
                     $"({refColumns}){onUpdate}{onDelete};";
    }
}

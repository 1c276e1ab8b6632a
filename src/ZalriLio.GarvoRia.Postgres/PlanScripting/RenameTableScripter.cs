/*
 * Scripts a table rename. When the schema differs, the table is first moved to its new schema, and
 * it is then renamed within that schema.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class RenameTableScripter : ObjectScripter<RenameStep>
{
    protected override bool Matches(RenameStep step)
    {
        return step.NewName.ObjectType == PostgresObjectTypes.OTTable &&
               step.OldName.ObjectType == PostgresObjectTypes.OTTable;
    }

    protected override IEnumerable<string> Sql(RenameStep step, PlanScriptingContext context)
    {

        // Single throws unless each name holds exactly one element. Part 0 is treated as the
        // schema and part 1 as the table.
        var newSchemaName = new ObjectName(step.NewName.Single().Parts[0]).Escaped();
        var newTableName = new ObjectName(step.NewName.Single().Parts[1]).Escaped();

        var oldSchemaName = new ObjectName(step.OldName.Single().Parts[0]).Escaped();
        var oldTableName = new ObjectName(step.OldName.Single().Parts[1]).Escaped();


        if (newSchemaName != oldSchemaName) yield return $"ALTER TABLE {step.OldName.Single().Escaped()} SET SCHEMA {newSchemaName};";

        // The table is addressed by the new schema and its old name, because SET SCHEMA has
        // already moved it. For example, s1.t1 renamed to s2.t2 yields SET SCHEMA s2, then ALTER
        // TABLE s2.t1 RENAME TO t2.
        yield return $"ALTER TABLE {newSchemaName}.{oldTableName} RENAME TO {newTableName};";
    }
}

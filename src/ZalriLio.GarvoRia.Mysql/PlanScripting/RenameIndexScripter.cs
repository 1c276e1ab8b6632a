/*
 * Scripts an index rename as ALTER TABLE ... RENAME INDEX old TO new. It matches only when both
 * the old and the new name are index names.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class RenameIndexScripter : ObjectScripter<RenameStep>
{
    protected override bool Matches(RenameStep step)
    {
        return step.OldName.ObjectType == MysqlObjectTypes.OTIndex && step.NewName.ObjectType == MysqlObjectTypes.OTIndex;
    }

    protected override IEnumerable<string> Sql(RenameStep step, PlanScriptingContext context)
    {
        // The first two parts of the new name form the table name, and the last part of each name
        // is the index. For example, parts db, t, ix_a and db, t, ix_b give table db and t,
        // renaming ix_a to ix_b.
        var tableName = new ObjectName(step.NewName.Single().Parts.Take(2).ToArray());
        var oldName = step.OldName.Single().Parts.Last();
        var newName = step.NewName.Single().Parts.Last();
        yield return $"ALTER TABLE {tableName.Escaped()} RENAME INDEX {new ObjectName(new[] { oldName }).Escaped()} TO {new ObjectName(new[] { newName }).Escaped()};";
    }
}

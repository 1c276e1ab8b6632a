/*
 * Scripts DROP INDEX ... ON table for an index drop step. The index name is escaped on its own
 * without the context, while the owning table name is escaped with it.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class DropIndexScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step)
    {
        return step.ToDrop.ObjectType == MysqlObjectTypes.OTIndex;
    }

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var index = step.ToDrop.AsIndex();
        yield return $"DROP INDEX {index.Name.Escaped()} ON {index.TableName.Escaped(context)};";
    }
}

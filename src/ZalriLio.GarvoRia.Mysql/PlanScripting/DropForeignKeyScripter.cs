/*
 * Scripts a foreign key removal as ALTER TABLE ... DROP FOREIGN KEY on the referencing table.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

internal class DropForeignKeyScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep step) => step.ToDrop.ObjectType == MysqlObjectTypes.OTForeignKey;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        var foreignKey = step.ToDrop.AsForeignKey();
        // The constraint is dropped by name from the referencing table; the referenced table is
        // not needed.
        yield return $"ALTER TABLE {Escaped(foreignKey.ReferencingTable, context)} DROP FOREIGN KEY {Escaped(foreignKey.Name)};";
    }
}

/*
 * Scripts a new foreign key as one multi-line ALTER TABLE ... ADD CONSTRAINT statement on the
 * referencing table.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateForeignKeyScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step) => step.ToCreate.ObjectType == MysqlObjectTypes.OTForeignKey;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var foreignKey = step.ToCreate.AsForeignKey();

        // Each column is escaped, then the list is comma-joined in its given order; for columns a
        // and b the result is the two escaped names separated by ", ". Keeping the order lets each
        // referencing column pair with the referenced column at the same position.
        var referencingColumns = string.Join(", ", foreignKey.ReferencingColumns.Select(c => Escaped(c)).ToArray());
        var referencedColumns = string.Join(", ", foreignKey.ReferencedColumns.Select(c => Escaped(c)).ToArray());
        // OptionalLine decides whether the ON UPDATE and ON DELETE clauses appear, and each is
        // indented by four spaces to match the layout of the statement.
        var onUpdate = OptionalLine($"    ON UPDATE {foreignKey.OnUpdate}");
        var onDelete = OptionalLine($"    ON DELETE {foreignKey.OnDelete}");
        // Both tables are escaped with the context, while the constraint name is escaped on its
        // own.
        yield return $"ALTER TABLE {Escaped(foreignKey.ReferencingTable, context)}\n" +
            $"    ADD CONSTRAINT {Escaped(foreignKey.Name)} FOREIGN KEY ({referencingColumns})\n" +
            $"    REFERENCES {Escaped(foreignKey.ReferencedTable, context)}({referencedColumns}){onUpdate}{onDelete};";
    }
}

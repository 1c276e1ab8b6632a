/*
 * Turns a column alteration step into one MySQL ALTER TABLE ... MODIFY COLUMN statement. The table
 * and column names come from the difference's target reference, and the full column definition
 * comes from the reconstructed source object through the shared definition helper.
 */
using System;
using System.Collections.Generic;using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class AlterColumnScripter : ObjectScripter<AlterStep>
{
    /// <summary>
    /// Only differences whose object type is a column are matched.
    /// </summary>
    protected override bool Matches(AlterStep step) => step.ObjectDifference.ObjectType == MysqlObjectTypes.OTColumn;

    protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
    {
        // The target reference is split into its table and column parts, so the table can be
        // escaped with the context and the column name reused inside the definition.
        var (tableName, columnName) = step.ObjectDifference.TargetReference.Split(MysqlObjectTypes.OTTable, MysqlObjectTypes.OTColumn);
        // The new column specification comes from the source.
        var sourceColumn = step.ObjectDifference.ReconstructSourceObject().AsTableColumn();
        var columnDefinition = ColumnScriptingHelpers.ColumnDefinition(columnName, sourceColumn);

        yield return $"ALTER TABLE {Escaped(tableName, context)} MODIFY COLUMN {columnDefinition};";
    }
}

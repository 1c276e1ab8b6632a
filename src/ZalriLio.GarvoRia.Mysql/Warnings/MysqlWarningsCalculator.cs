/*
 * Produces data-loss warnings for plan steps that drop a table or a column. Any other step,
 * including drops of other object types, gets an empty list.
 */
using System;
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql.Warnings;

public class MysqlWarningsCalculator : IWarningsCalculator
{
    public IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep)
    {
        // Only drop steps can lose data here, so every other step kind returns no warnings at
        // once.
        if (planStep is not DropStep dropStep)
            return Array.Empty<StepWarning>();

        if (dropStep.ToDrop.ObjectType == MysqlObjectTypes.OTTable)
        {
            // The warning codes TableDrop and ColumnDrop tell the two cases apart, and the message
            // names the object by its escaped full name.
            return new[]
            {
                new StepWarning("TableDrop", "This deployment drops the table " + dropStep.ToDrop.FullName.AsBigObjectName().Escaped() + ". Any data in the table will be lost.")
            };
        }
        if (dropStep.ToDrop.ObjectType == MysqlObjectTypes.OTColumn)
        {
            return new[]
            {
                new StepWarning("ColumnDrop", "This deployment drops the column " + dropStep.ToDrop.FullName.AsBigObjectName().Escaped() + ". Any data in the column will be lost.")
            };
        }

        return Array.Empty<StepWarning>();
    }
}

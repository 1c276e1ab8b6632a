/*
 * Maps each plan step to the data-loss or deployment-failure warnings shown for it. The
 * CalculateWarningsFor switch picks a helper by step kind and object type. For table rebuilds, it
 * first recurses over the operations run before the rebuild and then appends a single rebuild
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using DatabaseObject = ZalriLio.GarvoRia.DomainTypes.Model.Objects.DatabaseObject;

namespace ZalriLio.GarvoRia.Postgres.Warnings;

public class PostgresWarningsCalculator : IWarningsCalculator
{
    /// <summary>
    /// Arms are tried in order. A rebuild with SuppressWarnings set returns nothing, including for
    /// its earlier operations, because it precedes the general rebuild arm. Drops without rebuild
    /// info warn only for tables and columns, and every other step gives no warnings.
    /// </summary>
    public IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep) =>
        planStep switch
        {
            AlterStep {ObjectDifference.ObjectType: var alterType} alterStep
                when alterType == PostgresObjectTypes.OTColumn => WarningsForColumnAlter(alterStep.ObjectDifference),
            DropStep{TableRebuildInfo: {SuppressWarnings: true}} => Array.Empty<StepWarning>(),
            DropStep {TableRebuildInfo: not null} dropRebuild => dropRebuild.TableRebuildInfo.OperationsBeforeRebuild
                .SelectMany(CalculateWarningsFor)
                .Concat(WarningsForRebuild(dropRebuild)),
            DropStep dropStandalone when dropStandalone.ToDrop.TryAsTable(out var table) => WarningsForTableDrop(table),
            DropStep dropStandalone when dropStandalone.ToDrop.TryAsColumn(out var column) => WarningsForColumnDrop(
                column),
            _ => Array.Empty<StepWarning>()
        };
    
    private static IEnumerable<StepWarning> WarningsForRebuild(DropStep step)
    {
        var reasons = step.TableRebuildInfo != null 
            ? " because " + string.Join("; ", step.TableRebuildInfo.RebuildReasons)
            : null;

        yield return new StepWarning("Rebuild",
            $"This deployment rebuilds the {step.ToDrop.ObjectType} {step.ToDrop.FullName.Escaped()}{reasons}.");
    }

    private static IEnumerable<StepWarning> WarningsForColumnDrop(TableColumn toDrop)
    {
        bool isGenerated = !string.IsNullOrEmpty(toDrop.GeneratedAs);
        bool isIdentity = toDrop.GeneratedAsIdentity == "ALWAYS"; // could also be "BY DEFAULT"
        // Generated columns and ALWAYS identity columns can be recreated, so dropping them yields
        // no warning, while a BY DEFAULT identity column still warns.
        bool canRegenerate = isGenerated || isIdentity;
        
        if (!canRegenerate)
        {
            yield return new StepWarning("ColumnDrop",  $"This deployment drops the column {toDrop.Name.Escaped(false)} on table {toDrop.TableName.Escaped(false)}. Any data in the column will be lost.");
        }
    }

    private static IEnumerable<StepWarning> WarningsForTableDrop(Table toDrop)
    {
        yield return new StepWarning("TableDrop",
            $"This deployment drops the table {toDrop.Name.Escaped(false)}. Any data in the table will be lost.");
    }

    private static IEnumerable<StepWarning> WarningsForColumnAlter(DatabaseObjectPropertyDifference columnDiff)
    {
        // Fires only when the "null" property is reported as Different; other property changes on
        // the column give no warning.
        if (columnDiff.Properties.Any(x => x.Key.Equals("null") && x.Value.DifferenceType == DifferenceType.Different))
        {
            // Splits the column's reference into its table and column names so that both can
            // appear in the message.
            var (tableName, columnName) = columnDiff.SourceReference.Split(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn);

            yield return new StepWarning("ColumnNotNullNoDefault", 
                $"This deployment alters the column {columnName.Escaped(false)} on table {tableName.Escaped(false)} to NOT NULL. Any NULLs in the column will cause the deployment to fail.");
        }
    }
}

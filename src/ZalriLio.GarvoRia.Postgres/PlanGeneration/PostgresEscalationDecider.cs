/*
 * Decides whether a changed child object forces its parent difference to escalate. A view column
 * always escalates. A table column escalates only when the target is Yugabyte and the column's
 * type differs. The target flavor is read on every call by reconstructing the target side of the
 * database-level properties.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanGeneration;

public class PostgresEscalationDecider : IEscalationDecider
{
    public bool ShouldEscalate(DatabaseObjectPropertyDifference parentDifference, DatabaseObjectPropertyDifference childDifference, EscalationDecisionContext context)
    {
        // The source reference is used when present; a child that exists only on the target side
        // falls back to the target reference.
        DomainTypes.Model.ObjectReference childRef = childDifference.SourceReference ?? childDifference.TargetReference!;
        var targetDatabaseProperties = new DatabaseProperties(context.DatabaseLevelProperties.ReconstructTargetProperty("database level properties").AsPropertyDictionary());
        PostgresFlavor targetFlavor = targetDatabaseProperties.PostgresFlavor;

        return IsViewColumn(childRef) ||
               IsYugabyteTableColumn_WithTypeChange(childDifference, childRef, targetFlavor);
    }

    /// <summary>
    /// Escalates on the object kind alone, whatever property of the view column changed.
    /// </summary>
    private static bool IsViewColumn(DomainTypes.Model.ObjectReference childRef)
        => childRef.Matches(new DomainTypes.Model.ObjectType("view"), new DomainTypes.Model.ObjectType("column"));

    /// <summary>
    /// Reads the "type" entry directly, so every table-column difference passed here is expected to
    /// carry one.
    /// </summary>
    private static bool IsYugabyteTableColumn_WithTypeChange(DatabaseObjectPropertyDifference childDifference, DomainTypes.Model.ObjectReference childRef,
        PostgresFlavor targetFlavor)
        => targetFlavor == PostgresFlavor.Yugabyte && childRef.Matches(new DomainTypes.Model.ObjectType("table"), new DomainTypes.Model.ObjectType("column")) &&
           childDifference.Properties["type"].DifferenceType == DifferenceType.Different;
}

/*
 * Decides how a changed Postgres object is applied: altered in place, rebuilt, or unbound and
 * rebound around a dependency. The first RequiresRebuild dispatches on object type. Some types are
 * always rebuilt, and domains and enums are altered only for owner or privilege changes. Tables,
 * columns, views, procedures and functions get dedicated checks, and any other type is altered.
 * The dependency overload decides for a consumer whose consumed object changes, and defers to the
 * base decider for cases it does not handle. Functions reuse the procedure argument checks before
 * comparing return types.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanGeneration;

public class PostgresRebuildDecider : BaseRebuildDecider
{
    public override RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference difference, RebuildDecisionContext context, IRgcFeatureFlags featureFlags)
    {
        // Only differences whose objects exist on both sides and differ reach this method; added
        // or dropped objects are handled elsewhere.
        RgcAssertions.FailIf(difference.DifferenceType != DifferenceType.Different,
            SensitiveString.KnownSafe("Rebuild decider is only valid for different differences"));

        // Indexes, collations, foreign keys, primary keys and triggers are rebuilt whatever
        // property changed.
        if(difference.ObjectType == PostgresObjectTypes.OTIndex)
        {
            return RebuildDecision.NeedsRebuild();
        }

        if (difference.ObjectType == PostgresObjectTypes.OTCollation)
        {
            return RebuildDecision.NeedsRebuild();
        }

        if (difference.ObjectType == PostgresObjectTypes.OTForeignKey)
        {
            return RebuildDecision.NeedsRebuild();
        }
        if (difference.ObjectType == PostgresObjectTypes.OTPrimaryKey)
        {
            return RebuildDecision.NeedsRebuild();
        }
        if (difference.ObjectType == PostgresObjectTypes.OTTrigger)
        {
            return RebuildDecision.NeedsRebuild();
        }
        if (difference.ObjectType == PostgresObjectTypes.OTDomain)
        {
            // 'owner' is in there on the assumption that all OTDomain objects are standalone domains; if ever we support
            // anything with a nested-domain, where the child-domain is actually 'owned' by another object, this will go wrong!
            return ContainsDifferencesOnlyToAlterableProperties(difference, ["owner", "privileges"])
                ? RebuildDecision.CanAlter()
                : RebuildDecision.NeedsRebuild();
        }
        // Same rule as domains: for example, a change only to "privileges" is altered, while a
        // change to "owner" plus any other property is rebuilt.
        if (difference.ObjectType == PostgresObjectTypes.OTEnum)
        {
            return ContainsDifferencesOnlyToAlterableProperties(difference, ["owner", "privileges"])
                ? RebuildDecision.CanAlter()
                : RebuildDecision.NeedsRebuild();
        }

        if (difference.ObjectType == PostgresObjectTypes.OTTable)
        {
            return TableNeedsRebuilding(difference, context);
        }

        if (difference.ObjectType == PostgresObjectTypes.OTColumn)
        {
            return ColumnNeedsRebuilding(difference);
        }

        if (difference.ObjectType == PostgresObjectTypes.OTView)
        {
            return ViewNeedsRebuilding(difference);
        }

        if (difference.ObjectType == PostgresObjectTypes.OTProcedure)
        {
            return ProcedureNeedsRebuilding(difference);
        }

        if (difference.ObjectType == PostgresObjectTypes.OTFunction)
        {
            return FunctionNeedsRebuilding(difference);
        }

        // Every object type not listed above is altered in place.
        return RebuildDecision.CanAlter();
    }

    /// <summary>
    /// Ignores equal entries and checks that every remaining key is in the allowed list. With no
    /// unequal entries, All on an empty sequence yields true.
    /// </summary>
    private static bool ContainsDifferencesOnlyToAlterableProperties(DatabaseObjectPropertyDifference difference, IEnumerable<string> alterableProperties)
    {
        return difference.Properties.Where(diffEntry => diffEntry.Value.DifferenceType != DifferenceType.Equal)
            .All(diffEntry => alterableProperties.Contains(diffEntry.Key.Name));
    }

    /// <summary>
    /// A consumer is rebuilt when the column it consumes changes data type. A table column using a
    /// changed collation can instead be unbound and rebound. All other cases go to the base
    /// decider.
    /// </summary>
    public override RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference consumerObjectDiff, Dependency dependency,
        DatabaseObjectPropertyDifference consumedObjectDiff, RebuildDecisionContext context, bool consumedObjectIsBeingRebuilt)
    {
        if (consumedObjectDiff.ObjectType == PostgresObjectTypes.OTColumn && consumedObjectDiff.Properties.Any(p => p.Key == "type" && p.Value.DifferenceType != DifferenceType.Equal))
        {
            return RebuildDecision.NeedsRebuild(
                $"it depends on column {dependency.Consumes.AsBigObjectName()}, which is changing data type");
        }

        // A consumer that exists only on the target side has no source reference, so it skips the
        // collation case and falls to the base decider.
        if (consumerObjectDiff.SourceReference != null && consumerObjectDiff.SourceReference.Matches(PostgresObjectTypes.OTTable, PostgresObjectTypes.OTColumn) && consumedObjectDiff.ObjectType == PostgresObjectTypes.OTCollation)
        {
            return RebuildDecision.CanUnbindRebind(consumedObjectDiff.SourceReference);
        }

        return base.RequiresRebuild(consumerObjectDiff, dependency, consumedObjectDiff, context, consumedObjectIsBeingRebuilt);
    }

    private RebuildDecision ColumnNeedsRebuilding(DatabaseObjectPropertyDifference difference)
    {
        TableColumn sourceColumn = difference.ReconstructSourceObject().AsColumn();
        TableColumn targetColumn = difference.ReconstructTargetObject().AsColumn();

        // Only an existing GENERATED AS expression that changes or is removed forces a rebuild; a
        // column gaining one (source null) is altered.
        if (sourceColumn.GeneratedAs != null && sourceColumn.GeneratedAs != targetColumn.GeneratedAs)
        {
            return RebuildDecision.NeedsRebuild("the column's GENERATED AS expression is being changed");
        }

        return RebuildDecision.CanAlter();
    }

    private RebuildDecision TableNeedsRebuilding(DatabaseObjectPropertyDifference difference, RebuildDecisionContext context)
    {
        // Target-side database properties supply the Postgres flavor used below and in
        // RebuildTable.
        var propertyBag = context.DatabaseLevelProperties.ReconstructTargetProperty("database level properties").AsPropertyDictionary();
        var targetDatabaseProperties = new DatabaseProperties(propertyBag);

        // A partition key cannot be altered in place: adding, removing or changing it (or its
        // strategy) forces a rebuild.
        if (difference.Properties.TryGetValue(new PropertyName("partitionKey"), out var partitionKeyDifference))
        {
            // When a partitionKey entry exists, a partitionStrategy entry is assumed to exist too,
            // since it is read by indexer. A change to either one rebuilds the table.
            if (partitionKeyDifference.DifferenceType != DifferenceType.Equal
                || difference.Properties[new PropertyName("partitionStrategy")].DifferenceType != DifferenceType.Equal)
            {
                return RebuildTable(targetDatabaseProperties, "the table's partition key is being added, removed or changed");
            }
        }

        if (targetDatabaseProperties.PostgresFlavor == PostgresFlavor.Yugabyte)
        {
            // The columns property is cast to a list difference; each column difference is
            // expected to carry a "type" entry.
            var columnDifferences = ((DatabaseObjectListPropertyDifference)difference.Properties[new PropertyName("columns")]).Objects;

            if (columnDifferences.Any(c => c.Properties[new PropertyName("type")].DifferenceType != DifferenceType.Equal))
            {
                return RebuildTable(targetDatabaseProperties, "yugabyte doesn't allow a table column to change type");
            }
        }

        return RebuildDecision.CanAlter();
    }

    private static RebuildDecision RebuildTable(DatabaseProperties targetDatabaseProperties, string reason)
    {
        // Yugabyte targets get a double table rebuild; every other flavor gets a single rebuild.
        return targetDatabaseProperties.PostgresFlavor == PostgresFlavor.Yugabyte
            ? RebuildDecision.NeedsTableDoubleRebuild(reason)
            : RebuildDecision.NeedsTableRebuild(reason);
    }

    private static RebuildDecision ViewNeedsRebuilding(DatabaseObjectPropertyDifference difference)
    {
        DomainTypes.Model.Objects.DatabaseObject? modifiedObj = difference.ReconstructTargetObject();

        // A removed view has no target object, so the materialized check is skipped and only the
        // column check decides. CREATE OR REPLACE cannot make a materialized view, so a view
        // becoming one is rebuilt too.
        if(modifiedObj != null && modifiedObj.AsView().IsMaterialized || difference.ReconstructSourceObject().AsView().IsMaterialized)
        {
            return RebuildDecision.NeedsRebuild("the materialized view is being changed");
        }

        DatabaseObjectListPropertyDifference columnDiffList =
            (DatabaseObjectListPropertyDifference)difference.Properties[new PropertyName("columns")];

        // Columns that are equal or present only in source allow an alter. Any column present only
        // in target or differing forces a rebuild.
        return columnDiffList.Objects.All(x => x.DifferenceType is DifferenceType.OnlyInSource or DifferenceType.Equal)
            ? RebuildDecision.CanAlter()
            : RebuildDecision.NeedsRebuild("the view's columns have breaking changes");
    }

    private static RebuildDecision ProcedureNeedsRebuilding(DatabaseObjectPropertyDifference difference)
    {
        // Arguments are expected as an array difference whose members are per-argument property
        // bags.
        var argsDiff = (PropertyArrayDifference)difference.Properties[new PropertyName("arguments")];

        // Both sides must have argument arrays of equal length, so each member pairs one source
        // argument with one target argument.
        RgcAssertions.FailIf(argsDiff.DifferenceType is DifferenceType.OnlyInSource or DifferenceType.OnlyInTarget,
            SensitiveString.KnownSafe($"mapped {difference.ObjectType} arguments should have values on both sides"));
        RgcAssertions.FailIf(argsDiff.Members.Any(x => x.DifferenceType is DifferenceType.OnlyInSource or DifferenceType.OnlyInTarget),
            SensitiveString.KnownSafe($"mapped {difference.ObjectType} arguments should have same argument count"));

        // The name or mode check runs first, so its reason wins when an argument also loses a
        // default.
        if (argsDiff.Members.Cast<PropertyBagDifference>().Any(arg => IsDifferentArgument(arg)))
        {
            return RebuildDecision.NeedsRebuild($"there is a breaking change to the {difference.ObjectType}'s arguments");
        }

        if (argsDiff.Members.Cast<PropertyBagDifference>().Any(arg => IsRemovingDefaultValue(arg)))
        {
            return RebuildDecision.NeedsRebuild($"a default value is being removed from a {difference.ObjectType} argument");
        }

        return RebuildDecision.CanAlter();
    }        
    /// <summary>
    /// Procedure checks come first; any decision other than CanAlter is returned unchanged, and
    /// only an alterable function goes on to have its return type compared.
    /// </summary>
    private static RebuildDecision FunctionNeedsRebuilding(DatabaseObjectPropertyDifference difference)
    {
        var procedureDecision = ProcedureNeedsRebuilding(difference);
        if (procedureDecision.Type != RebuildDecisionType.CanAlter)
        {
            return procedureDecision;
        }

        var returnTypeDiff = (StringPropertyDifference)difference.Properties[new PropertyName("returnType")];
        RgcAssertions.FailIf( returnTypeDiff.ValueInSource == null || returnTypeDiff.ValueInTarget == null,
            SensitiveString.KnownSafe("mapped function return types should have values on both sides"));

        // Return types are compared after conversion with AsObjectName rather than as raw strings.
        if (returnTypeDiff.ValueInSource.AsObjectName() != returnTypeDiff.ValueInTarget.AsObjectName())
        {
            return RebuildDecision.NeedsRebuild("the return type has changed");
        }

        return RebuildDecision.CanAlter();
    }


    private static bool IsRemovingDefaultValue(PropertyBagDifference argDiff)
    {
        // An argument with no "default" entry in its difference is never treated as losing a
        // default.
        var defaultPropertyDifference = argDiff.Properties.GetValueOrDefault(new PropertyName("default"));
        if(defaultPropertyDifference == null)
            return false;
        // Only an entry present only in target counts; a default that is changed or present only
        // in source does not.
        return defaultPropertyDifference.DifferenceType == DifferenceType.OnlyInTarget;
    }

    private static bool IsDifferentArgument(PropertyBagDifference argDiff)
    {
        // Only name and mode are checked here; other argument properties do not trigger this
        // rebuild reason.
        return argDiff.Properties.Any(x => (x.Key == "name" || x.Key == "mode") && x.Value.DifferenceType != DifferenceType.Equal);
    }
}

/*
 * Decides whether an object mapping or a property name passes a filter's post-filters. Both entry
 * points keep only the post-filters for one target (objects or properties) and take the last one
 * whose condition matches. That post-filter's effect decides the result, and no match means
 * included.
 */
using System.Collections.Immutable;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Error;
using PostFilter = ZalriLio.GarvoRia.Api.PostFilter;

namespace ZalriLio.GarvoRia.Comparison;

public static class ComparisonFilter
{
    internal static bool MappingIncludedByFilter(ObjectMapping mapping, Filter filter) =>
        IncludedByFilter(filter,
            PostFilter.FilterTargets.Object, PostFilter.ConditionType.ObjectType, mapping.ObjectType.Type);

    /// <summary>
    /// A null filter includes every property, while MappingIncludedByFilter needs a non-null
    /// filter.
    /// </summary>
    internal static bool PropertyIncludedByFilter(PropertyName propertyName, Filter? filter) =>
        filter is null || IncludedByFilter(filter,
            PostFilter.FilterTargets.Property, PostFilter.ConditionType.Name, propertyName.Name);

    /// <summary>
    /// Later post-filters override earlier ones. For example, Exclude on Any followed by Include on
    /// Name "Id" keeps "Id" and excludes every other property.
    /// </summary>
    private static bool IncludedByFilter(Filter filter, PostFilter.FilterTargets relevantFilterTarget, PostFilter.ConditionType relevantConditionType, string filterValue) =>
        filter
            .PostFilters
            .Where(x => x.FilterTarget == relevantFilterTarget)
            .LastOrDefault(x => MatchesCondition(x, relevantConditionType, filterValue)) switch
        {
            null => true,
            { Effect: PostFilter.FilterEffect.Include } => true,
            { Effect: PostFilter.FilterEffect.Exclude } => false,
            var x => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unknown filter effect {x.Effect}"))
        };

    private static bool MatchesCondition(PostFilter condition, PostFilter.ConditionType relevantConditionType, string filterValue)
    {
        // Any matches every object type or property name.
        if (condition.FilterBy == PostFilter.ConditionType.Any)
        {
            return true;
        }

        if (condition.FilterBy == relevantConditionType)
        {
            RgcAssertions.FailIf(condition.FilterValue is null, SensitiveString.KnownSafe("Object type filters require an object type to filter on"));
            // The comparison is ordinal, so "id" does not match "Id".
            return condition.FilterValue!.Equals(filterValue, StringComparison.Ordinal);
        }

        // A condition type other than Any or the target's own type is treated as an error rather
        // than skipped.
        throw RgcAssertions.UnhandledException(SensitiveString.From($"Unknown filter condition type {condition.FilterBy} for target {condition.FilterTarget}"));
    }
}

/*
 * Describes one post filter rule: what it matches on, the value to match, whether matches are kept
 * or dropped, and whether it targets whole objects or their properties. Validate checks that the
 * target and condition pair is supported. It returns null when the pair is allowed, otherwise an
 * error message that names the filter's index.
 */
using System.Linq;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Api
{
    /// <summary>
    /// FilterTarget defaults to Object and FilterProperty to null, so a filter can be built from
    /// just its condition, value and effect.
    /// </summary>
    public record PostFilter(
        PostFilter.ConditionType FilterBy,
        string FilterValue,
        PostFilter.FilterEffect Effect,
        PostFilter.FilterTargets FilterTarget = PostFilter.FilterTargets.Object,
        string? FilterProperty = null
    )
    {
        public enum FilterEffect
        {
            Include = 0,
            Exclude
        }

        public enum FilterTargets
        {
            Object = 0,
            Property
        }

        public enum ConditionType
        {
            Any = 0,
            ObjectType,
            Name,
            PropertyValue,
        }

        /// <summary>
        /// The index only appears in the message. Object filters accept Any, ObjectType and
        /// PropertyValue but not Name, and property filters accept only Any and Name. The discard
        /// arm catches enum values outside the declared members, such as (ConditionType)9.
        /// </summary>
        public SensitiveString? Validate(int index) => (FilterTarget, FilterBy) switch
        {
            (FilterTargets.Object, ConditionType.Any) => null,
            (FilterTargets.Object, ConditionType.ObjectType) => null,
            (FilterTargets.Object, ConditionType.Name) => SensitiveString.KnownSafe($"Error loading PostFilter at index {index}: Filtering objects by name not yet implemented. Please refer to https://docs.example/updating-configurations/postgresql-and-mysql-filters for more information"),
            (FilterTargets.Object, ConditionType.PropertyValue) => null,
            (FilterTargets.Property, ConditionType.Any) => null,
            (FilterTargets.Property, ConditionType.ObjectType) => SensitiveString.KnownSafe($"Error loading PostFilter at index {index}: Property filters cannot filter by object type. Please refer to https://docs.example/updating-configurations/postgresql-and-mysql-filters for more information"),
            (FilterTargets.Property, ConditionType.Name) => null,
            (FilterTargets.Property, ConditionType.PropertyValue) => SensitiveString.KnownSafe($"Error loading PostFilter at index {index}: Property filters cannot filter by property value. Please refer to https://docs.example/updating-configurations/postgresql-and-mysql-filters for more information"),
            _ => SensitiveString.KnownSafe($"Error loading PostFilter at index {index}: Unknown combination of Target ({FilterTarget}) and FilterBy ({FilterBy}). Please refer to https://docs.example/updating-configurations/postgresql-and-mysql-filters for more information"),
        };
    };
}

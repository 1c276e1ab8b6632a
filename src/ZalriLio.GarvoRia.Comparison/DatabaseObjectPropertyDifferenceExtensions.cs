/*
 * Splits one object's property differences into the entry for a single property and everything
 * else. It produces two new difference objects that keep the original source and target
 * references. Each half has its difference type recalculated from only its own properties, so the
 * two halves can be judged independently.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.Comparison
{
    public static class DatabaseObjectPropertyDifferenceExtensions
    {
        public static (DatabaseObjectPropertyDifference ObjectsWithMatchingProperty, DatabaseObjectPropertyDifference ObjectsWithDifferingProperty) SplitDifferences(this DatabaseObjectPropertyDifference objectDifference, PropertyName propertyName)
        {
            var matchesPropertyName = new Dictionary<PropertyName, PropertyDifferenceBase>();
            var doesNotMatchPropertyName = new Dictionary<PropertyName, PropertyDifferenceBase>();
            // Each entry goes to exactly one dictionary, so keys stay unique and Add cannot throw.
            // If the property is absent, the matching half is empty.
            foreach (var pair in objectDifference.Properties)
            {
                if (propertyName == pair.Key)
                {
                    matchesPropertyName.Add(pair.Key,pair.Value);
                }
                else
                {
                    doesNotMatchPropertyName.Add(pair.Key, pair.Value);
                }
            }

            var inspectedObjectDifference = ReconstructDifferences(objectDifference, matchesPropertyName);
            var remainingObjectDifference = ReconstructDifferences(objectDifference, doesNotMatchPropertyName);

            return (inspectedObjectDifference, remainingObjectDifference);
        }

        private static DatabaseObjectPropertyDifference ReconstructDifferences(DatabaseObjectPropertyDifference originalDifferences, Dictionary<PropertyName, PropertyDifferenceBase> differences)
        {
            // The type is recomputed rather than copied, because the original one reflects all
            // properties and may not hold for the subset.
            var differenceType =
                DatabaseComparer.CalculateDifferenceType(originalDifferences.SourceReference, originalDifferences.TargetReference, differences.Values);
            return new DatabaseObjectPropertyDifference(differenceType, originalDifferences.SourceReference, originalDifferences.TargetReference, differences);
        }
    }
}

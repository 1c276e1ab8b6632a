/*
 * Helpers for pairing database objects and property bags between a left (source) and right
 * (target) side. OuterJoin builds a key lookup per side and emits one mapping per distinct key,
 * leaving a side null when that side lacks the key. JoinByNameThenByEquality keeps the name
 * matches from the default mapper. It then tries to pair leftover objects that compare equal apart
 * from name, choosing among candidates by the edit distance of their final name part. Duplicate
 * keys and missing join properties are reported through RgcAssertions.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;
using PropertyBag = ZalriLio.GarvoRia.Model.Properties.PropertyBag;

namespace ZalriLio.GarvoRia.Comparison
{
    public static class MapperUtils
    {
        public static IEnumerable<TMapping> OuterJoin<T, TKey, TMapping>(IEnumerable<T> left, IEnumerable<T> right,
            Func<T, TKey> selector, Func<T, T, TMapping> mappingConstructor)
            where T : class
            where TMapping : Mapping<T>
        {
            return OuterJoin(left, right, selector, x => x, mappingConstructor);
        }

        public static IEnumerable<TMapping> OuterJoin<TInput, TKey, TOutput, TMapping>(IEnumerable<TInput> left,
            IEnumerable<TInput> right, Func<TInput, TKey> selector, Func<TInput, TOutput> resultSelector,
            Func<TOutput, TOutput, TMapping> mappingConstructor) where TOutput : class
        {
            var leftLookup = ToDictionaryWrapper(left, selector);
            var rightLookup = ToDictionaryWrapper(right, selector);
            // Union yields each key once: the keys from the left lookup, then the keys found only
            // on the right.
            foreach (var key in leftLookup.Keys.Union(rightLookup.Keys))
            {
                leftLookup.TryGetValue(key, out var leftObj);
                rightLookup.TryGetValue(key, out var rightObj);

                // Example: left {A,B} and right {B,C} give the mappings (A,null), (B,B) and
                // (null,C). The result selector is applied only to objects that are present.
                yield return mappingConstructor(
                    leftObj != null ? resultSelector(leftObj) : null,
                    rightObj != null ? resultSelector(rightObj) : null
                );
            }
        }

        public static IEnumerable<ObjectMapping> JoinByNameThenByEquality(
            IDatabaseObjectList left, IDatabaseObjectList right,
            ObjectType parentType, PropertyName parentProperty,
            ComparisonOptions options,
            DatabaseComparer comparer,
            Func<DatabaseObject, DatabaseObject, bool> isMappingAllowed)
        {
            // Name-matched pairs pass through untouched, and only the mappings whose IsMapped is
            // false go on to equality matching.
            var (identicalFullMatches, nonMatches) =
                new DefaultDatabaseModelMapper()
                    .Map(left, right, parentType, parentProperty, options)
                    .SplitOn(x => x.IsMapped);

            return identicalFullMatches.Concat(JoinByEquality(comparer, options, nonMatches, isMappingAllowed));
        }

        private static IEnumerable<ObjectMapping> JoinByEquality(DatabaseComparer comparer, ComparisonOptions options,
            IEnumerable<ObjectMapping> unmappedObjects, Func<DatabaseObject, DatabaseObject, bool> isMappingAllowed)
        {
            var mapped = new List<ObjectMapping>();
            var (source, target) = SeparateSourceFromTargetUnmappedDatabaseObjects(unmappedObjects);

            // Matching is greedy. Sources are handled in input order and each chosen target is
            // removed from the list, so a target is paired at most once and earlier sources get
            // first pick.
            foreach (var sourceObj in source)
            {
                // A candidate must be allowed by the caller and have every compared property
                // Equal. Among these, the one whose final name part is the fewest edits from the
                // source's wins, and the first one wins on ties. MinBy returns null when no
                // candidate qualifies. This runs a full object comparison for each source-target
                // pair.
                var bestMatch = target
                    .Where(targetCandidate =>
                        isMappingAllowed(sourceObj, targetCandidate) &&
                        IsEqualIgnoringName(comparer.CompareDatabaseObject(sourceObj, targetCandidate, options)))
                    .MinBy(candidate => 
                        ComputeLevenshteinDistance(candidate.FullName.Last().Parts.Last(), sourceObj.FullName.Last().Parts.Last()));
                if (bestMatch != null)
                {
                    mapped.Add(new ObjectMapping(sourceObj, bestMatch));
                    target.Remove(bestMatch);
                }
                else
                {
                    mapped.Add(new ObjectMapping(sourceObj, null));
                }
            }

            // Targets left unclaimed become target-only mappings, added after all source entries.
            foreach (var targetOnlyObj in target)
            {
                mapped.Add(new ObjectMapping(null, targetOnlyObj));
            }

            return mapped;
        }

        private static Dictionary<TKey, TSource> ToDictionaryWrapper<TKey, TSource>
            (IEnumerable<TSource> elements, Func<TSource,TKey> selector) where TKey : notnull
        {
            var dictionary = new Dictionary<TKey, TSource>();
            foreach (var element in elements)
            {
                var targetKey = selector(element);
                // A duplicate key fails the assertion, with the message passed as a delegate built
                // by DuplicateObjectMessage.
                RgcAssertions.FailIf(!dictionary.TryAdd(targetKey, element), DuplicateObjectMessage(targetKey));
            }
            return dictionary;
        }

        private static Func<SensitiveString> DuplicateObjectMessage(object obj)
        {
            // ObjectReference keys are reported with their object type and human-readable name,
            // and any other key falls back to its string form.
            return obj is ObjectReference objRef
                ? () => $"Couldn't build object lookup for mapping: found an apparent duplicate object reference [{SensitiveString.KnownSafe(objRef.ObjectType.Type)}] {objRef.AsBigObjectName().ToHumanReadableString()}. Please contact support."
                : () => $"Couldn't build lookup for mapping: found a duplicate key {obj}. Please contact support.";
        }

        public static IEnumerable<PropertyMapping> MapPropertyBagsByProperty(IEnumerable<PropertyBag> left, IEnumerable<PropertyBag> right, PropertyName key)
        {
            // Bags are keyed by the value of the given property, so each side must hold distinct
            // values for it.
            return OuterJoin(left, right, GetPropertyValue(key), x=>x, PropertyMapping.Create);
        }

        private static Func<PropertyBag,Property> GetPropertyValue(PropertyName propertyName)
        {
            return propertyBag =>
            {
                if (propertyBag.Properties.TryGetValue(propertyName, out var property))
                    return property;

                // Every bag being joined must contain the key property, and a missing one throws
                // instead of producing a null key.
                throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Property {propertyName} not found when comparing property bags"));
            };
        }

        /// <summary>
        /// Dynamic programming: matrix[i,j] is the fewest single-character edits that turn the
        /// first i characters of s into the first j characters of t, where each insertion, deletion
        /// or substitution costs 1. Example: "cat" to "cut" gives 1 (one substitution), and "ab" to
        /// "b" gives 1 (one deletion).
        /// </summary>
        public static int ComputeLevenshteinDistance(string s, string t)
        {
            // https://en.wikipedia.org/wiki/Levenshtein_distance#Definition

            var matrix = new int[s.Length + 1, t.Length + 1];
            int insertionCost = 1;
            int substitutionCost = 1;
    
            // Initialize the first row and column of the matrix
            for (var i = 0; i <= s.Length; i++)
                matrix[i, 0] = i * insertionCost;
            for (var j = 0; j <= t.Length; j++)
                matrix[0, j] = j * insertionCost;

            // Compute the Levenshtein distance
            for (var i = 1; i <= s.Length; i++)
            {
                for (var j = 1; j <= t.Length; j++)
                {
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : substitutionCost;
                    matrix[i, j] = Min(
                        matrix[i - 1, j] + insertionCost,       // Deletion
                        matrix[i, j - 1] + insertionCost,       // Insertion
                        matrix[i - 1, j - 1] + cost             // Substitution
                    );
                }
            }
    
            return matrix[s.Length, t.Length];
        }

        private static int Min(int x, int y, int z)
        {
            return Math.Min(x, Math.Min(y, z));
        }

        public static bool IsEqualIgnoringName(DatabaseObjectPropertyDifference diff)
        {
            // True when every property difference is Equal; a difference with no properties also
            // counts as equal.
            return diff.Properties.Values.All(x => x.DifferenceType == DifferenceType.Equal);
        }

        public static (List<DatabaseObject> SourceUnmapped, List<DatabaseObject> TargetUnmapped) SeparateSourceFromTargetUnmappedDatabaseObjects(IEnumerable<ObjectMapping> unmappedObjects)
        {
            var sourceUnmapped = new List<DatabaseObject>();
            var targetUnmapped = new List<DatabaseObject>();
            foreach (var (source, target) in unmappedObjects)
            {
                // Input must be unmapped entries: a mapping with both sides set fails the
                // assertion, and one with neither side set adds nothing.
                RgcAssertions.FailIf(source is not null && target is not null,
                    () => $"Method expects unmapped objects, but input entry mapping had objects on both sides: {source?.FullName},{target?.FullName}");

                if (source is not null)
                    sourceUnmapped.Add(source);

                if (target is not null)
                    targetUnmapped.Add(target);
            }

            return (sourceUnmapped, targetUnmapped);
        }
    }
}

/*
 * Collection helpers: Map eagerly projects elements into a new list, and UnorderedHashCode
 * combines element hashes regardless of their order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Model
{
    public static class CollectionExtensions
    {
        public static IReadOnlyCollection<TResult> Map<TSource, TResult>(
            this IReadOnlyCollection<TSource> source,
            System.Func<TSource, TResult> map)
        {
            // Capacity is preset to the source count, and the projection runs at once rather than
            // lazily.
            var result = new List<TResult>(source.Count);
            result.AddRange(source.Select(map));
            return result;
        }

        public static IReadOnlyList<TResult> Map<TSource, TResult>(
            this IReadOnlyList<TSource> source,
            System.Func<TSource, TResult> map)
        {
            var result = new List<TResult>(source.Count);
            result.AddRange(source.Select(map));
            return result;
        }

        public static int UnorderedHashCode<T>(this IEnumerable<T> set)
        {
            var acc = 0;
            foreach (var obj in set)
            {
                // Addition does not depend on order, so hashes 3 and 5 give 8 either way; a null
                // element adds 0 and an empty sequence yields 0.
                acc += obj?.GetHashCode() ?? 0;
            }

            return acc;
        }
    }
}

/*
 * Partitions a sequence in one pass into the items that satisfy a predicate and those that don't,
 * preserving order in both lists.
 */
namespace ZalriLio.GarvoRia.Comparison
{
    public static class EnumerableExtensions
    {
        public static (IEnumerable<T> Matching, IEnumerable<T> NonMatching) SplitOn<T>(this IEnumerable<T> input, Func<T, bool> predicate)
        {
            var matching = new List<T>();
            var nonMatching = new List<T>();
            foreach (var item in input)
            {
                if (predicate(item))
                    matching.Add(item);
                else
                    nonMatching.Add(item);
            }
            return (matching, nonMatching);
        }
    }
}

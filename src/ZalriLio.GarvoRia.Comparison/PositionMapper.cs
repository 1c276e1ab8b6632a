/*
 * Pairs two collections element by element by position, padding the shorter one with nulls to the
 * longer length so that every element appears in exactly one mapping.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Comparison
{
    public static class PositionMapper
    {
        public static IEnumerable<TMapping> Map<T, TMapping>(IReadOnlyCollection<T> left, IReadOnlyCollection<T> right, Func<T, T, TMapping> mappingConstructor)
            where T : class
            where TMapping : Mapping<T>
        {
            var maxCount = Math.Max(left.Count, right.Count);
            var paddedLeft = PadWithNulls(left, maxCount);
            var paddedRight = PadWithNulls(right, maxCount);

            return paddedLeft.Zip(paddedRight).Select(x => mappingConstructor(x.First, x.Second));
        }

        private static IEnumerable<T> PadWithNulls<T>(IEnumerable<T> enumerable, int desiredLength)
            where T : class
        {
            // Arrays are reused as they are; other collections are copied to get a length.
            // Example: lengths 3 and 1 append two nulls to the second.
            var materialized = enumerable as T[] ?? enumerable.ToArray();
            return materialized.Concat(Enumerable.Repeat<T>(null!, desiredLength - materialized.Length));
        }
    }
}

namespace ZalriLio.GarvoRia.Core.Model;

public static class CollectionExtensions
{
    /// <summary>
    /// Maps a list from one type to another by applying a mapping function to each element.
    /// The next list is guaranteed to have the same length as the current list.
    /// </summary>
    /// <typeparam name="TSource">The type of elements in the input sequence.</typeparam>
    /// <typeparam name="TResult">The type of elements in the output sequence.</typeparam>
    /// <param name="source">The sequence to map.</param>
    /// <param name="map">The mapping function to apply to each element.</param>
    /// <returns>A new sequence of the type of result of the map function applied to each element.</returns>
    public static IReadOnlyCollection<TResult> Map<TSource, TResult>(this IReadOnlyCollection<TSource> source, Func<TSource, TResult> map)
    {
        // Pre-sizing to source.Count keeps the result exactly as long as the source and avoids
        // regrowth while adding.
        var result = new List<TResult>(source.Count);
        result.AddRange(source.Select(map));
        return result;
    }
    
    /// <summary>
    /// Maps a list from one type to another by applying a mapping function to each element.
    /// The next list is guaranteed to have the same length as the current list.
    /// </summary>
    /// <typeparam name="TSource">The type of elements in the input sequence.</typeparam>
    /// <typeparam name="TResult">The type of elements in the output sequence.</typeparam>
    /// <param name="source">The sequence to map.</param>
    /// <param name="map">The mapping function to apply to each element.</param>
    /// <returns>A new sequence of the type of result of the map function applied to each element.</returns>
    public static IReadOnlyList<TResult> Map<TSource, TResult>(this IReadOnlyList<TSource> source, Func<TSource, TResult> map)
    {
        var result = new List<TResult>(source.Count);
        result.AddRange(source.Select(map));
        return result;
    }
    
    /// <summary>
    /// Sums element hashes so the result does not depend on enumeration order; null elements count
    /// as zero, an empty sequence gives 0, and overflow wraps silently in an unchecked context.
    /// </summary>
    public static int UnorderedHashCode<T>(this IEnumerable<T> set)
    {
        var hash = 0;
        foreach (var element in set)
        {
            // Addition is commutative, so two sets holding the same elements in any order hash
            // equally.
            hash += element?.GetHashCode() ?? 0;
        }

        return hash;
    }
}

/*
 * Adds a value-based equality check for read-only dictionaries, since the default comparison of
 * two dictionary instances does not compare their entries.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Model;

internal static class EqualityUtils
{
    internal static bool NaiveDictionaryEquals<TKey, TValue>(
        this IReadOnlyDictionary<TKey, TValue> left,
        IReadOnlyDictionary<TKey, TValue> right)
        where TKey : notnull
    {
        // This is true when exactly one side is null.
        if (left == null != (right == null))
        {
            return false;
        }
        // Only the both-null case reaches this check and passes.
        if (left == null || right == null)
        {
            return true;
        }
        if (left.Count != right.Count)
        {
            return false;
        }

        // With equal counts and unique keys, every left key found in right means the key sets
        // match. Example: {a:1, b:2} against {a:1, c:2} fails at b.
        foreach (var (key, leftValue) in left)
        {
            if (!right.TryGetValue(key, out var rightValue))
            {
                return false;
            }
            if (!EqualityComparer<TValue>.Default.Equals(leftValue, rightValue))
            {
                return false;
            }
        }

        return true;
    }
}

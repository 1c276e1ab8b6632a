/*
 * A multi-part object name whose parts are compared one by one with ordinal, case-sensitive
 * equality; the hash is built from the parts in order, and the name can be rendered quoted or
 * plain.
 */
namespace ZalriLio.GarvoRia.Api.Model;

using System;
using System.Linq;

public sealed class ObjectName
{
    public ObjectName(params string[] parts) => Parts = parts;
    public string[] Parts { get; }

    private bool Equals(ObjectName other)
    {
        // Unequal part counts are rejected first, because Zip stops at the shorter array and would
        // not see extra parts.
        if (Parts.Length != other.Parts.Length)
        {
            return false;
        }

        return Parts.Zip(other.Parts).All(tuple => string.Equals(tuple.First, tuple.Second, StringComparison.Ordinal));
    }

    public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is ObjectName other && Equals(other);

    /// <summary>
    /// Two nulls compare equal; a null and a non-null never do.
    /// </summary>
    public static bool operator ==(ObjectName one, ObjectName other) => one is null ? other is null : other is not null && one.Equals(other);
    public static bool operator !=(ObjectName one, ObjectName other) => one is null ? other is not null : other is null || !one.Equals(other);

    public override int GetHashCode()
    {
        // Folds each part into HashCode in order; HashCode is a struct, so the lambda has to
        // return the updated copy.
        return Parts.Aggregate(new HashCode(),
                (hash, next) =>
                {
                    hash.Add(next);
                    return hash;
                }).ToHashCode();
    }

    public override string ToString()
    {
        return ToEscapedString();
    }

    public string ToEscapedString()
    {
        // Wraps each part in double quotes and doubles any inner quote, e.g. parts dbo and a"b
        // give "dbo"."a""b".
        return string.Join('.', Parts.Select(p => $"\"{p.Replace("\"", "\"\"", StringComparison.Ordinal)}\""));
    }

    public string ToHumanReadableString()
    {
        // Replaces carriage returns and line feeds with spaces so the name prints on one line, and
        // adds no quoting.
        return string.Join('.', Parts.Select(x => x.Replace('\r', ' ').Replace('\n', ' ')));
    }

}

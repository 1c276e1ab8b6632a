/*
 * Represents a multi-part name whose parts are compared ordinally and case-sensitively. Equality,
 * hashing and both operators all agree, so the type works as a dictionary key. The name can be
 * rendered quoted and dot-joined, or plain for display.
 */
namespace ZalriLio.GarvoRia.DomainTypes.Model
{
    public sealed class ObjectName
    {
        public string[] Parts { get; }

        public ObjectName(params string[] parts)
        {
            Parts = parts;
        }

        private bool Equals(ObjectName other)
        {
            // The length check is needed because Zip stops at the shorter sequence, which would
            // make a prefix look equal.
            return Parts.Length == other.Parts.Length
                && Parts.Zip(other.Parts).All(tuple => string.Equals(tuple.First, tuple.Second, StringComparison.Ordinal));
        }

        public override bool Equals(object? obj)
        {
            return ReferenceEquals(this, obj) || obj is ObjectName other && Equals(other);
        }

        public static bool operator ==(ObjectName? one, ObjectName? other)
        {
            return one is not null ? other is not null && one.Equals(other) : other is null;
        }

        public static bool operator !=(ObjectName? one, ObjectName? other)
        {
            return one is not null ? other is null || !one.Equals(other) : other is not null;
        }

        public override int GetHashCode()
        {
            // Adds the parts in order, so names with the same parts in a different order usually
            // hash differently.
            return Parts.Aggregate(new HashCode(), (hash, next) =>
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
            // Each part is wrapped in double quotes, and any embedded quotes are doubled. For
            // example, parts dbo and a"b give "dbo"."a""b".
            return string.Join('.', Parts
                .Select(p => $"\"{p.Replace("\"", "\"\"", StringComparison.Ordinal)}\""));
        }

        public string ToHumanReadableString()
        {
            // Carriage returns and line feeds become spaces and no quoting is applied, so
            // different names can print identically.
            return string.Join('.', Parts
                .Select(x => x.Replace('\r', ' ').Replace('\n', ' ')));
        }

        /// <summary>
        /// Only the part at index 0 is swapped. An empty name stays empty, and newContainerName is
        /// then ignored.
        /// </summary>
        public ObjectName ReplaceFirst(string newContainerName)
        {
            return new ObjectName(
                Parts
                    .Select((part, index) => index == 0 ? newContainerName : part)
                    .ToArray());
        }
    }
}

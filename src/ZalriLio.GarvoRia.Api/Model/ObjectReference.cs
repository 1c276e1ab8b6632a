/*
 * A path of (object type, name) pairs that identifies a possibly nested object; the last pair
 * gives the object's own type and name. The path sits in an immutable list, so SubObject appends
 * and Parent removes the last pair, and each returns a new reference while the original stays
 * unchanged. Equality and hashing compare the whole path in order.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    using System;
    using System.Collections.Immutable;
    using System.Linq;

    public sealed class ObjectReference
    {
        public ObjectReference(ObjectType type, ObjectName name) => Parts = ImmutableList<(ObjectType, ObjectName)>.Empty.Add((type, name));

        public ObjectReference(ObjectType type, params string[] name) : this(type, new ObjectName(name))
        {
        }

        private ObjectReference(ImmutableList<(ObjectType, ObjectName)> parts) => Parts = parts;

        private ImmutableList<(ObjectType, ObjectName)> Parts { get; }

        /// <summary>
        /// Parts is never empty: the constructors add one pair, SubObject only appends, and Parent
        /// removes a pair only when more than one remains.
        /// </summary>
        public ObjectType ObjectType => Parts.Last().Item1;
        private ObjectType[] ObjectTypes => Parts.Select(x => x.Item1).ToArray();

        public ObjectReference SubObject(ObjectReference reference) =>
            new(Parts.AddRange(reference.Parts));

        public ObjectReference SubObject(ObjectType type, ObjectName name) =>
            new (Parts.Add((type, name)));

        public ObjectReference SubObject(string type, ObjectName name) =>
            SubObject(new ObjectType(type), name);

        /// <summary>
        /// A single-pair reference has no parent and yields null; e.g. {Schema,dbo}.{Table,t} gives
        /// {Schema,dbo}.
        /// </summary>
        public ObjectReference Parent() => Parts.Count == 1 ? null : new ObjectReference(Parts.RemoveAt(Parts.Count - 1));

        public ObjectName First() => Parts.First().Item2;
        public ObjectName Last() => Parts.Last().Item2;
        public ObjectName Single()
        {
            // Reports through RgcAssertions when the path does not have exactly one pair.
            RgcAssertions.FailIf(Parts.Count != 1, SensitiveString.KnownSafe("Single() assumes an object reference with one part"));
            return Parts[0].Item2;
        }
        public (ObjectName, ObjectName) Split(ObjectType expectedType0, ObjectType expectedType1)
        {
            // Matches requires exactly these two types, in this order, before both names are read.
            RgcAssertions.FailIf(!Matches(expectedType0, expectedType1), SensitiveString.KnownSafe($"Expected object types to be {expectedType0},{expectedType1}, but was {string.Join(",", ObjectTypes)}"));
            return (Parts[0].Item2, Parts[1].Item2);
        }

        public bool Matches(params ObjectType[] expectedObjectTypes)
        {
            // SequenceEqual also requires equal length, so a longer path that shares the same
            // prefix does not match.
            return ObjectTypes.SequenceEqual(expectedObjectTypes);
        }

        public ObjectName AsBigObjectName()
        {
            // Flattens the parts of every name into one ObjectName and drops the types, e.g. dbo
            // and t become dbo.t.
            return new ObjectName(Parts.SelectMany(x => x.Item2.Parts).ToArray());
        }

        public ObjectReference SubObject(ObjectType type, params string[] name) =>
            new (Parts.Add((type, new ObjectName(name))));

        private bool Equals(ObjectReference other)
        {
            // Tuple equality uses record equality for ObjectType and ordinal part comparison for
            // ObjectName.
            return Parts.SequenceEqual(other.Parts);
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is ObjectReference other && Equals(other);

        /// <summary>
        /// Folds each (type, name) pair into the hash in order, which matches the order-sensitive
        /// Equals.
        /// </summary>
        public override int GetHashCode() => Parts.Aggregate(
                new HashCode(),
                (hash, next) =>
                {
                    hash.Add(next);
                    return hash;
                }
            )
            .ToHashCode();
        
        /// <summary>
        /// Prints each pair as {type,name} and joins the pairs with dots, e.g. {Table,dbo.t}.
        /// </summary>
        public override string ToString() =>
            string.Join(".", Parts.Select(part => $"{{{part.Item1},{part.Item2.ToHumanReadableString()}}}"));
    }
}

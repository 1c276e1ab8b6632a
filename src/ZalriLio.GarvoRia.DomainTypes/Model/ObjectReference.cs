/*
 * Identifies a possibly nested object as an immutable path of (type, name) pairs, outermost first,
 * with the last pair naming the object itself. Methods that alter the path return a new instance
 * built through the private constructor. Equality compares the pairs in order, and the hash is
 * computed from the same pairs and cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.DomainTypes.Model;

public sealed class ObjectReference
{
    /// <summary>
    /// The hash is cached because the parts never change; with PublicationOnly, racing threads may
    /// each compute it, and one result is kept.
    /// </summary>
    private readonly Lazy<int> _hashCode;

    public ObjectReference(ObjectType type, ObjectName name)
    {
        Parts = ImmutableList<(ObjectType type, ObjectName name)>.Empty.Add((type, name));
        _hashCode = new Lazy<int>(GetHashCodeImpl, LazyThreadSafetyMode.PublicationOnly);
    }

    public ObjectReference(ObjectType type, params string[] name) : this(type, new ObjectName(name)){}

    private ObjectReference(ImmutableList<(ObjectType type, ObjectName name)> parts)
    {
        Parts = parts;
        _hashCode = new Lazy<int>(GetHashCodeImpl, LazyThreadSafetyMode.PublicationOnly);
    }

    private ImmutableList<(ObjectType type, ObjectName name)> Parts { get; }

    public IEnumerable<(ObjectType type, ObjectName name)> PartsForSerialization => Parts;

    public ObjectType ObjectType => Parts.Last().Item1;

    private ObjectType[] ObjectTypes => Parts.Select(x => x.type).ToArray();

    /// <summary>
    /// Appends all of the given reference's pairs after this one's, so the argument is read as a
    /// path relative to this object.
    /// </summary>
    public ObjectReference SubObject(ObjectReference reference) => new(Parts.AddRange(reference.Parts));

    public ObjectReference SubObject(ObjectType type, ObjectName name) => new(Parts.Add((type, name)));

    public ObjectReference SubObject(string type, ObjectName name) => SubObject(new ObjectType(type), name);

    /// <summary>
    /// A single-part reference has no parent, so null is returned; otherwise the last pair is
    /// dropped, e.g. {Schema,a}.{Table,b} gives {Schema,a}.
    /// </summary>
    public ObjectReference? Parent() => Parts.Count == 1 ? null : new ObjectReference(Parts.RemoveAt(Parts.Count - 1));

    public ObjectName First() => Parts.First().name;

    public ObjectType FirstObjectType() => Parts.First().type;

    public ObjectReference ReplaceFirst(string newContainerName) => new(Parts.Select((part, index) => index == 0 ? (part.type, part.name.ReplaceFirst(newContainerName)) : part).ToImmutableList());

    public ObjectName Last() => Parts.Last().name;

    public ObjectName Single()
    {
        RgcAssertions.FailIf(Parts.Count != 1, SensitiveString.KnownSafe("Single() assumes an object reference with one part"));
        return Parts[0].name;
    }

    /// <summary>
    /// RgcAssertions.FailIf checks that the types are exactly these two, in order; for
    /// {Schema,a}.{Table,b} with (Schema, Table) it returns (a, b).
    /// </summary>
    public (ObjectName part0, ObjectName part1) Split(ObjectType expectedType0, ObjectType expectedType1)
    {
        RgcAssertions.FailIf(!Matches(expectedType0, expectedType1), SensitiveString.KnownSafe($"Expected object types to be {expectedType0},{expectedType1}, but was {string.Join(",", ObjectTypes)}"));
        return (Parts[0].name, Parts[1].name);
    }

    /// <summary>
    /// True only when the types match in count and order; names are not compared.
    /// </summary>
    public bool Matches(params ObjectType[] expectedObjectTypes) => ObjectTypes.SequenceEqual(expectedObjectTypes);

    public ObjectName AsBigObjectName() => new(Parts.SelectMany(x => x.name.Parts).ToArray());
    
    public ObjectReference SubObject(ObjectType type, params string[] name) => new(Parts.Add((type, new ObjectName(name))));

    /// <summary>
    /// Swaps the leading pairs for newParent's: as many of this reference's pairs are skipped as
    /// newParent has. With a one-pair parent and a three-pair reference, the result is the parent's
    /// pair followed by this reference's second and third pairs.
    /// </summary>
    public ObjectReference WithNewParent(ObjectReference newParent)
    {
        var newPart = newParent.Parts;
        var existingPart = Parts.Skip(newPart.Count);
        return new(newPart.Concat(existingPart).ToImmutableList());
    }

    private bool Equals(ObjectReference other) => Parts.SequenceEqual(other.Parts);

    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || obj is ObjectReference other && Equals(other);

    public override int GetHashCode() => _hashCode.Value;

    private int GetHashCodeImpl()
    {
        var hashCode = new HashCode();
        foreach (var next in Parts)
        {
            hashCode.Add(next);
        }
        return hashCode.ToHashCode();
    }

    public override string ToString() =>
        string.Join(".", Parts.Select(part => $"{{{part.type},{part.name.ToHumanReadableString()}}}"));
}

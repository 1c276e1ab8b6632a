/*
 * An object identified by its full reference together with its named properties. Equality and
 * hashing cover both the reference and the property map, which is compared through
 * NaiveDictionaryEquals and hashed through UnorderedHashCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Objects;

public sealed record DatabaseObject(
    ObjectReference FullName,
    IReadOnlyDictionary<PropertyName, Property> Properties)
{
    public ObjectType ObjectType => FullName.ObjectType;

    /// <summary>
    /// The IReadOnlyDictionary indexer throws KeyNotFoundException when the property is absent.
    /// </summary>
    public Property this[PropertyName property] => Properties[property];

    /// <summary>
    /// Replaces the record's generated equality, which would compare the dictionary by reference,
    /// with a comparison of its contents.
    /// </summary>
    public bool Equals(DatabaseObject? other)
        => other is not null
            && FullName.Equals(other.FullName)
            && Properties.NaiveDictionaryEquals(other.Properties);

    public override int GetHashCode()
    {
        return HashCode.Combine(FullName, Properties.UnorderedHashCode());
    }

    public override string ToString() 
        => $"{FullName} with properties {string.Join("; ", Properties.Select(pair => $"{pair.Key} => {pair.Value}"))}";
}

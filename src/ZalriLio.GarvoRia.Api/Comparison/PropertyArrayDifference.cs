/*
 * A record describing how an array-valued property differs between source and target, holding one
 * nested difference per element alongside the inherited difference type. Equality, hashing,
 * printing and copying extend the base record's versions with the Members array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalriLio.GarvoRia.Api.Comparison;

public record PropertyArrayDifference : PropertyDifferenceBase, IEquatable<PropertyArrayDifference>
{
    private readonly PropertyDifferenceBase[] members;

    public PropertyDifferenceBase[] Members
    {
        get => members;
        init => members = value;
    }

    public PropertyArrayDifference(DifferenceType DifferenceType, PropertyDifferenceBase[] Members)
        : base(DifferenceType)
    {
        members = Members;
    }

    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("PropertyArrayDifference");
        stringBuilder.Append(" { ");
        if (this.PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        builder.Append("Members = ");
        // Appending the array as an object writes the array's ToString result, which is its type
        // name, not its elements.
        builder.Append(Members);
        return true;
    }

    public override int GetHashCode()
    {
        // Members is hashed by reference, matching Equals, so two records with equal but separate
        // arrays usually hash differently.
        return base.GetHashCode() * -1521134295 + EqualityComparer<PropertyDifferenceBase[]>.Default.GetHashCode(members);
    }

    public virtual bool Equals(PropertyArrayDifference other)
    {
        // Equal only when the base fields match and both records hold the very same Members array
        // instance.
        return (object)this == other || ((object)other != null && base.Equals((PropertyDifferenceBase)other) && EqualityComparer<PropertyDifferenceBase[]>.Default.Equals(members, other.members));
    }

    protected PropertyArrayDifference(PropertyArrayDifference original) : base((PropertyDifferenceBase)original)
    {
        members = original.members;
    }
    public void Deconstruct(out DifferenceType DifferenceType, out PropertyDifferenceBase[] Members)
    {
        DifferenceType = this.DifferenceType;
        Members = this.Members;
    }
}

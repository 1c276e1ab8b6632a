/*
 * Compares two string property values for exact, case-sensitive equality, optionally normalising
 * line endings first, and returns a difference that holds both values.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class BasicStringComparer : IStringComparer
{
    public StringPropertyDifference Compare(string left, string right, ObjectType objectType, PropertyName propertyName, ComparisonOptions options)
    {
        // Both sides become the platform newline, so "a\r\nb" and "a\nb" compare Equal, and the
        // returned difference carries the normalised strings.
        if (options.IgnoreNewlineStyle)
        {
            left = left.ReplaceLineEndings();
            right = right.ReplaceLineEndings();
        }

        return new StringPropertyDifference(
            !Equals(left, right) ? DifferenceType.Different : DifferenceType.Equal,
            left.AsProperty(),
            right.AsProperty());
    }
}

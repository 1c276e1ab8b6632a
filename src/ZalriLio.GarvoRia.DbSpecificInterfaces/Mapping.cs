/*
 * Pairs a source item with its target match; a null side means unmatched.
 */
namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public abstract record Mapping<T>(T InSource, T InTarget)
{
    public bool IsUnmapped => InSource is null || InTarget is null;
    public bool IsMapped => InSource is not null && InTarget is not null;
}

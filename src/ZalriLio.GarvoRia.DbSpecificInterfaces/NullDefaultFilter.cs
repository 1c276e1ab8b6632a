/*
 * Supplies a default filter built from an empty post-filter sequence.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class NullDefaultFilter : IDefaultFilter
{
    public Filter DefaultFilter { get; } = new Filter(Enumerable.Empty<PostFilter>());
}

/*
 * Supplies a single Filter through a read-only property.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IDefaultFilter
{
    Filter DefaultFilter { get; }
}

/*
 * Looks up the dependencies that a given consumer object has.
 */
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Api.Model;

public interface IDependencies
{
    IEnumerable<Dependency> this[ObjectReference consumer] { get; }
}

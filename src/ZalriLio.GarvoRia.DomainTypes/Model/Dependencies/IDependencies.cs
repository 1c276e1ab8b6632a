/*
 * Read access to the dependencies recorded for one consumer reference.
 */
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

public interface IDependencies
{
    IEnumerable<Dependency> this[ObjectReference consumer] { get; }
}

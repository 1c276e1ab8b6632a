/*
 * Maps each consumer reference to a mutable list of the dependencies it has. Looking up an unseen
 * consumer creates and stores an empty list, so callers can add to it directly.
 */
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

public class Dependencies : IDependencies
{
    public List<Dependency> this[ObjectReference consumer]
    {
        get
        {
            if (_underlying.TryGetValue(consumer,out var result))
            {
                return result;
            }

            // Any lookup stores an empty list for an unseen consumer, even a read through the
            // interface.
            var newList = new List<Dependency>();
            _underlying.Add(consumer,newList);
            return newList;
        }
    }

    IEnumerable<Dependency> IDependencies.this[ObjectReference consumer] => this[consumer];

    private readonly Dictionary<ObjectReference, List<Dependency>> _underlying = new();
}

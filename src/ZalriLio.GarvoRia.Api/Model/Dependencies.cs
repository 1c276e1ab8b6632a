/*
 * Keeps a mutable list of dependencies for each consumer reference, creating an empty list the
 * first time a consumer is looked up.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    using System.Collections.Generic;

    public class Dependencies : IDependencies
    {
        private readonly Dictionary<ObjectReference, List<Dependency>> _underlying = new();

        /// <summary>
        /// Reading a consumer that is not yet present adds an empty list, so a read changes the
        /// dictionary and callers can append through the returned list.
        /// </summary>
        public List<Dependency> this[ObjectReference consumer]
        {
            get
            {
                if (_underlying.TryGetValue(consumer, out var consumers))
                {
                    return consumers;
                }
                List<Dependency> l = new List<Dependency>();
                _underlying.Add(consumer, l);
                return l;
            }
        }

        /// <summary>
        /// The interface exposes the same list as a plain sequence, and it still inserts missing
        /// entries.
        /// </summary>
        IEnumerable<Dependency> IDependencies.this[ObjectReference consumer] => this[consumer];
    }
}

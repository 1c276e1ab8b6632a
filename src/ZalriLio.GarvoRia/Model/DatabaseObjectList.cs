/*
 * Read-only list of database objects that stores the given list itself without copying it.
 * Enumeration, Count and the indexer all delegate directly to that list.
 */
using System.Collections;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Model;

public sealed class DatabaseObjectList(IReadOnlyList<DatabaseObject> objects) : IDatabaseObjectList
{
    /// <summary>
    /// Shared empty instance, so callers needing an empty list don't allocate a new one.
    /// </summary>
    public static readonly DatabaseObjectList Empty = new([]);

    public IEnumerator<DatabaseObject> GetEnumerator()
    {
        return objects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int Count => objects.Count;

    public DatabaseObject this[int index] => objects[index];
}

/*
 * Wraps a read-only list of database objects as an IDatabaseObjectList, giving indexing, a count
 * and enumeration in the list's original order.
 */
using ZalriLio.GarvoRia.Api.Comparison;
using ZalriLio.GarvoRia.Api.Error;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model;

public sealed class DatabaseObjectList : IDatabaseObjectList
{
    public static readonly DatabaseObjectList Empty = new(Array.Empty<DatabaseObject>());
    public DatabaseObjectList(IReadOnlyList<DatabaseObject> objects)
    {
        // The reference is stored as given, not copied, so later changes to a mutable source list
        // show through.
        ObjectsInOrder = objects;
    }

    private IReadOnlyList<DatabaseObject> ObjectsInOrder { get; }
        
    public DatabaseObject this[int index] => ObjectsInOrder[index];
    
    public IEnumerator<DatabaseObject> GetEnumerator() => ObjectsInOrder.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public int Count => ObjectsInOrder.Count;
}

using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.DomainTypes.Model;

/// <summary>
/// The read-only list of a database's objects; DatabaseObjectList implements it.
/// </summary>
public interface IDatabaseObjectList : IReadOnlyList<DatabaseObject>
{
}

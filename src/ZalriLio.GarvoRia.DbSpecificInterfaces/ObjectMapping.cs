/*
 * Pairs a source database object with its target counterpart, either of which may be null.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public record ObjectMapping : Mapping<DatabaseObject>
{
    public ObjectMapping(DatabaseObject InSource, DatabaseObject InTarget) : base(InSource, InTarget)
    {
    }

    /// <summary>
    /// Read from the source when present, else from the target; null only when both sides are null.
    /// </summary>
    public ObjectType ObjectType => InSource?.ObjectType ?? InTarget?.ObjectType;

    public static ObjectMapping Create(DatabaseObject inSource, DatabaseObject inTarget) => new(inSource, inTarget);
}

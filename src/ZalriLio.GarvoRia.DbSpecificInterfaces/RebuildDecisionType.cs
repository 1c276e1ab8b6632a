using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public partial interface IRebuildDecider
{
}

public enum RebuildDecisionType
{
    /// <summary>
    ///     ALTER the object
    /// </summary>
    CanAlter,

    /// <summary>
    ///     UNBIND the consumer from the consumed object, and then REBIND after ALTER / CREATE the consumed object
    /// </summary>
    CanUnbindRebind,

    /// <summary>
    ///     DROP the object and re-CREATE
    /// </summary>
    NeedsRebuild,

    /// <summary>
    ///     DROP the table and recreate it with the new columns
    /// </summary>
    NeedsTableRebuild,

    /// <summary>
    ///     DROP the table and recreate it with the new columns, *and* require a second data-only ALTER
    /// </summary>
    NeedsTableDoubleRebuild
}

/*
 * The three outcomes a rebuild decider can return for a changed object.
 */
#nullable enable
namespace ZalriLio.GarvoRia.EngineApi;

public enum RebuildDecision
{
    Alter,
    Rebuild,
    TableRebuild
}

/*
 * Kinds of dependency between objects; Requires is the only kind.
 */
namespace ZalriLio.GarvoRia.Api.Model;

public enum DependencyType
{
    Requires,
}

/*
 * Computes the dependencies among the objects of a given database model.
 */
#nullable enable
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDependenciesCalculator
{
    IDependencies CalculateDependenciesFor(Database database);
}

/*
 * Works out the dependencies among the objects of one database model and returns them.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IDependenciesCalculator
{
    IDependencies CalculateDependenciesFor(Database database);
}

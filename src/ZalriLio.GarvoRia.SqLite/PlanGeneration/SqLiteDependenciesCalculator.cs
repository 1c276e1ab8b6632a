using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;

namespace ZalriLio.GarvoRia.SqLite.PlanGeneration;

/// <summary>
/// The SQLite model holds only tables and their columns, with no schemas or keys between them, so
/// no object depends on another.
/// </summary>
public class SqLiteDependenciesCalculator : IDependenciesCalculator
{
    public IDependencies CalculateDependenciesFor(Database database)
    {
        return new Dependencies();
    }
}

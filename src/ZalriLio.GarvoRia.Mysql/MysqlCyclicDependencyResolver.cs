/*
 * Supplies the MySQL cyclic dependency resolver, whose Resolve leaves the given cycle component
 * unchanged.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Mysql;

public class MysqlCyclicDependencyResolver : ICyclicDependencyResolver
{
    public void Resolve(PlanStepGraph cycleComponent) {}
}

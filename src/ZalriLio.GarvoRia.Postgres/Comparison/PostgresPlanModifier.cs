/*
 * Wraps the next plan generator in a PrivilegePlanGenerator, inserting it into the chain.
 */
using JetBrains.Annotations;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Postgres.Comparison;

[UsedImplicitly]
internal class PostgresPlanModifier : IPlanModifier
{
    public IPlanGenerator Modify(IPlanGenerator next) => new PrivilegePlanGenerator(next);
}

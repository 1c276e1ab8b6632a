using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Options.Configuration;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration;

internal sealed class HeaderAndFooterPlanGenerator : IPlanGenerator
{
    /// <summary>
    /// All calls go through to this inner generator, which this class wraps.
    /// </summary>
    private IPlanGenerator underlying;

    public HeaderAndFooterPlanGenerator(IPlanGenerator underlying)
    {
        this.underlying = underlying;
    }
}

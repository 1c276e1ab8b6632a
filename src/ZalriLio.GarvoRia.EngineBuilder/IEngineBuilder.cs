using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.EngineBuilder
{
    public interface IEngineBuilder
    {
        /// <summary>
        /// Throws RgcException with UnsupportedDatabaseEngine for an id it does not know.
        /// </summary>
        ICompareEngine Build(IRgcLogger logger, EngineName engineName);

        ICompareEngine2 Build2(IRgcLogger logger, EngineName engineName);

        /// <summary>
        /// The list can differ with feature flags.
        /// </summary>
        IEnumerable<EngineName> SupportedEngines();
    }
}

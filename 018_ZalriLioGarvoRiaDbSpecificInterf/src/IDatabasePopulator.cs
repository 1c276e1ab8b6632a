using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// PopulateDefault takes no adapter, so it builds root objects without querying a database.
/// </summary>
public interface IDatabasePopulator
{
    /// <summary>
    ///     Populate a database model with just the root objects.
    ///     This is used by database adapters for reporting progress while populating a model.
    /// </summary>
    /// <returns>The created database model</returns>
    Database PopulateDefault();

    /// <summary>
    /// Asynchronous, returning the model and its FurData together; static data candidates are
    /// populated synchronously.
    /// </summary>
    Task<(Database model, FurData fur)> Populate(PopulationOptions options, IDatabaseAdapter adapter, IRgcProgressReporter progressReporter);

    /// <summary>
    ///     Populate a database model with static data candidates.
    /// </summary>
    /// <param name="adapter">The database adapter used to query the database.</param>
    /// <param name="progressReporter">The progress reporter used to report progress.</param>
    /// <returns>The pair of a sorted array of static data candidates and a database model populated with these candidates.</returns>
    (StaticDataCandidateTable[] staticDataCandidates, FurData fur) PopulateStaticDataCandidates(IDatabaseAdapter adapter, IRgcProgressReporter progressReporter);
}

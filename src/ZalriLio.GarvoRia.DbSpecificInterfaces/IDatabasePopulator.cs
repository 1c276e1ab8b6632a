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
    Task<Database> PopulateDefault();

    /// <summary>
    /// Asynchronous, returning the model and its FurData together.
    /// </summary>
    Task<(Database model, FurData fur)> Populate(IDatabaseAdapter adapter, IRgcProgressReporter progressReporter);

}

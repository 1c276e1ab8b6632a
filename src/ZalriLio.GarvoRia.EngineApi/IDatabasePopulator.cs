/*
 * Builds database models, either a default one with no connection, or one read through an adapter
 * together with its FurData while reporting progress.
 */
#nullable enable
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Engine;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabasePopulator
{
    Task<Database> PopulateDefault();
    Task<(Database, FurData)> Populate(IDatabaseAdapter adapter, IRgcProgressReporter progressReporter);
}

/*
 * Runs SQL text against a database and yields the rows mapped to a caller-chosen type.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabaseAdapter
{
    Task<IEnumerable<T>> QueryAsync<T>(string sql);
}

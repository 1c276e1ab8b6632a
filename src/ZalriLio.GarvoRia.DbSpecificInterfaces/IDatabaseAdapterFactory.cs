/*
 * Creates database adapters from connection details, optionally reporting progress text; the
 * factory is disposable.
 */
using ZalriLio.GarvoRia.DomainTypes;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IDatabaseAdapterFactory : IDisposable
{
    IDatabaseAdapter GetConnection(ConnectionInfo connectionInfo, IProgress<string>? reportProgress = null);
}

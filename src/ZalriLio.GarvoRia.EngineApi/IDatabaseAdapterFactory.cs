/*
 * Opens database adapters from connection details, optionally reporting progress as strings. The
 * factory is disposable, so callers should dispose of it when done.
 */
#nullable enable
using System;
using ZalriLio.GarvoRia.Api.Connection;

namespace ZalriLio.GarvoRia.EngineApi;

public interface IDatabaseAdapterFactory : IDisposable
{
    IDatabaseAdapter GetConnection(ConnectionInfo connectionString, IProgress<string>? reportProgress = null);
}

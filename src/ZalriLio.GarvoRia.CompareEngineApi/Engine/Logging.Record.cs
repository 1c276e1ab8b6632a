/*
 * Defines two value-equality records: one wraps a callback that writes to a stream, the other
 * pairs a deployment script with its FurData.
 */
#nullable enable

using System;
using System.IO;

using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine
{
    /// <summary>
    /// Holds no data itself; output is produced only when a caller invokes the callback with its
    /// own target stream.
    /// </summary>
    public readonly record struct Serializable(Action<Stream> SerializeToStream);
    public record ScriptGenerationResult(DeploymentScript DeploymentScript, FurData FurData);
}

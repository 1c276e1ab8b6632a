using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Api.Engine
{
    /// <summary>
    /// See <see cref="ModelResult"/> for details.
    /// FUR Data is anonymous string key/value data, and should just be passed as a blob to the Finalise step.
    /// </summary>
    /// <param name="Payload">The list of key/value pairs serving as custom FUR data.</param>
    public record FurData(Dictionary<string, string> Payload)
    {
        /// <summary>
        /// Expression-bodied, so each read builds a fresh empty dictionary; filling one never
        /// reaches another caller's None.
        /// </summary>
        public static FurData None => new FurData(new Dictionary<string, string>());
    }
}

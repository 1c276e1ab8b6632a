/*
 * Creates a comparison engine for a named engine and lists which names it supports.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api.Engine;

public interface IEngineBuilder
{
    ICompareEngine Build(IRgcLogger logger, EngineName engineName);
    IEnumerable<EngineName> SupportedEngines();
}

/*
 * Logs a message meant as support information.
 */
using ZalriLio.GarvoRia.Api.Engine;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api;

public interface IRgcLogger
{
    void LogSupportInfoForRg(string message);
}
